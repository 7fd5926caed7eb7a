using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;

using Windows.System;

namespace ArtistAssistant.App.Pages;

public sealed partial class StoreDetailPage : Page
{
    private readonly StoreService _store;
    private readonly LayoutService _layout;
    private readonly Plugins.PluginHost _host;

    private string _id = "";
    private string? _builtFor;
    private Breakpoint _builtAt;

    // Progress, Install and Open are siblings (a progress row instead of the install button, or
    // Open beside it). Each keeps its identity for the whole session: taking a sibling in and out
    // would detach it and lose its focus and tooltip.
    private readonly StoreProgress _progress;
    private readonly Button _primary, _secondary;
    private readonly Border _primaryWrapper;
    private Grid _actions = null!;

    public StoreDetailPage()
    {
        _store = App.GetService<StoreService>();
        _layout = App.GetService<LayoutService>();
        _host = App.GetService<Plugins.PluginHost>();
        InitializeComponent();
        _progress = new StoreProgress();
        _primary = new Button { MinHeight = 32 };
        StorePresenter.Hook(_primary);
        _primaryWrapper = StorePresenter.Wrap(_primary);
        _secondary = new Button { Content = Loc.Get("Store_Open"), Height = 36, MinWidth = 96, Style = (Style)Application.Current.Resources["AAButtonStyle"] };
        _secondary.Click += OnOpenClicked;
        _actions = new Grid();
    }

    /// <summary>The plugin id this instance was opened for.</summary>
    public string? PluginId => _id;

    /// <summary>The install button, exposed for the automated UI checks.</summary>
    public Button PrimaryButton => _primary;

    /// <summary>
    /// The screenshots' buttons, in order, exposed for the automated UI checks.
    /// </summary>
    public IReadOnlyList<Button> ScreenshotButtons { get; private set; } = [];

    /// <summary>The Open button, exposed for the automated UI checks.</summary>
    public Button SecondaryButton => _secondary;

    /// <summary>The progress display, exposed for the automated UI checks.</summary>
    public StoreProgress Progress => _progress;

    /// <summary>
    /// Whether the compatibility bar is visible, exposed for the automated UI checks: whether a
    /// screenshot click opens the viewer depends on it, since the viewer cannot open above an
    /// open InfoBar.
    /// </summary>
    public bool NeedsAppShown => _needsApp is { Visibility: Visibility.Visible };

    /// <summary>
    /// Whether the two detail columns are side by side, exposed for the automated UI checks,
    /// which measure each column against its own limit.
    /// </summary>
    public bool TwoColumns { get; private set; }

    /// <summary>The Installed row's text, exposed for the automated UI checks.</summary>
    public string? InstalledFact => _installedFact?.Text;

    // Shown once the plugin needs a newer app than this one; its button checks for an app update.
    private InfoBar _needsApp = null!;

    // The "Installed" row's value.
    private TextBlock _installedFact = null!;

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        // A parameter that is not a details key leaves the id empty; Find then returns nothing and
        // Render falls back to the list once a listing exists.
        _id = e.Parameter is string id && StoreKeys.IsDetails(id) ? StoreKeys.PluginId(id) : "";
        // Cleared so the first Render after navigation always rebuilds, even when the same plugin
        // and breakpoint come back.
        _builtFor = null;
        // Subscribed here and dropped in OnNavigatedFrom, so a page that is off screen never
        // renders on store or layout changes.
        _store.Changed += OnStoreChanged;
        _layout.Changed += OnLayoutChanged;
        // Normally the page we came from fetched the listing, but not always: a detail item can
        // be opened from a plugin's settings, where nothing has fetched yet.
        if (_store.Current is null)
        {
            // Not awaited: the page renders with nothing now, and the Changed event that follows
            // the fetch renders it again.
            _ = _store.RefreshAsync(force: false);
        }
        Render();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        _store.Changed -= OnStoreChanged;
        _layout.Changed -= OnLayoutChanged;
    }

    /// <summary>
    /// Changed can be raised off the UI thread, and Render builds elements, so it is marshalled to
    /// this page's dispatcher when needed.
    /// </summary>
    private void OnStoreChanged(object? sender, EventArgs e)
    {
        if (DispatcherQueue.HasThreadAccess)
        {
            Render();
        }
        else
        {
            DispatcherQueue.TryEnqueue(Render);
        }
    }

    private void OnLayoutChanged(object? sender, Breakpoint e) => Render();

    private void OnBreadcrumbClicked(BreadcrumbBar sender, BreadcrumbBarItemClickedEventArgs args)
    {
        if (args.Index == 0)
        {
            _store.ShowView("browse");
        }
    }

    private void OnOpenClicked(object sender, RoutedEventArgs e) => _store.Open(_id);

    private void Render()
    {
        var entry = _store.Find(_id);
        if (entry is null)
        {
            // An update can drop the plugin. Fall back to the list rather than a blank page.
            if (_store.Current is not null && !_store.IsRefreshing)
            {
                _store.ShowView("browse");
            }
            return;
        }

        var version = $"{entry.Id}@{entry.Version}";
        var breakpoint = _layout.Current;
        if (_builtFor != version || _builtAt != breakpoint)
        {
            Build(entry);
        }
        _builtFor = version;
        _builtAt = breakpoint;
        // Runs on every Render, rebuilt or not, since install progress and the installed state
        // change without the version changing.
        UpdateDynamic(entry);
    }

    // -- Layout and verbs: built when the plugin or the breakpoint changes ------------------

    private void Build(StoreEntry entry)
    {
        var res = Application.Current.Resources;
        var windowed = _layout.Current is Breakpoint.Compact;
        var wide = _layout.Current >= Breakpoint.Medium;

        // A sub-page, and this one names the plugin rather than the "Browse plugins" it sits under.
        Breadcrumb.ItemsSource = new[] { Loc.Get("Nav_PluginManager/Content"), entry.Name };

        // Both are emptied before the rebuild so the long-lived progress, install and Open
        // elements are detached from the old action grid before they are added to the new one; an
        // element can have only one parent.
        DetailHost.Children.Clear();
        _actions.Children.Clear();

        var title = new TextBlock
        {
            Text = entry.Name,
            Style = (Style)res["AAPageTitleStyle"],
        };
        Controls.PageLayout.SetIsPageTitle(title, true);

        var by = new TextBlock
        {
            Text = Loc.Format("Store_By", entry.Publisher),
            FontSize = 13,
            Foreground = (Microsoft.UI.Xaml.Media.Brush)res["AATextTertiaryBrush"],
            VerticalAlignment = VerticalAlignment.Center,
        };

        // Signed is true of every plugin that reached the listing, so the chip says who signed it
        // rather than asserting a verdict that could only ever be yes.
        var signed = StorePresenter.Chip(new StoreChipSpec(
            Loc.Format("PluginManager_SignedBy", "Artist Assistant"), "AASuccessBackgroundBrush", "AATagSuccessTextBrush"));
        // NaN means auto height, so the chip grows with its text rather than keeping the fixed
        // height it was made with.
        signed.Height = double.NaN;
        signed.Padding = new(9, 3, 9, 3);
        if (signed.Child is TextBlock signedText)
        {
            signedText.FontSize = 12;
        }

        var attribution = new Controls.FlowPanel { Spacing = 10, RowSpacing = 6 };
        attribution.Children.Add(by);
        attribution.Children.Add(signed);

        var identity = new StackPanel { Spacing = 6, VerticalAlignment = VerticalAlignment.Center };
        identity.Children.Add(title);
        identity.Children.Add(attribution);

        var header = new Grid { ColumnSpacing = 20, RowSpacing = 16 };
        header.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        header.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });
        // The tile shrinks from 72 to 56 in the windowed layout, where the header has less room.
        header.Children.Add(StorePresenter.Tile(_store, entry, windowed ? 56 : 72));
        Grid.SetColumn(identity, 1);
        header.Children.Add(identity);

        // A fresh grid each build, but holding the same three children, which keep their identity
        // across builds.
        _actions = new Grid { ColumnSpacing = 8, VerticalAlignment = VerticalAlignment.Center };
        _actions.Children.Add(_progress);
        _actions.Children.Add(_primaryWrapper);
        _actions.Children.Add(_secondary);

        if (windowed)
        {
            // The header takes every column's width here, so the verbs wrap onto a row of their own.
            header.RowDefinitions.Add(new() { Height = GridLength.Auto });
            header.RowDefinitions.Add(new() { Height = GridLength.Auto });
            // Row 1 exists only in the windowed branch, which adds the two rows just above.
            Grid.SetRow(_actions, 1);
            Grid.SetColumnSpan(_actions, 2);
        }
        else
        {
            header.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
            // Column 2 is the Auto column added just above, so the verbs sit at the right edge
            // with the identity taking the star column between.
            Grid.SetColumn(_actions, 2);
        }
        header.Children.Add(_actions);
        DetailHost.Children.Add(header);

        // Explains when the plugin needs a newer app than this one.
        _needsApp = new()
        {
            Severity = InfoBarSeverity.Warning,
            IsOpen = true,
            IsClosable = false,
            Title = Loc.Get("Store_NeedsApp_Title"),
            Message = Loc.Format(
                "Store_NeedsApp_Message", entry.Name, StorePresenter.Short(entry.MinAppVersion), StorePresenter.Short(StoreService.AppVersion)),
            BorderBrush = (Microsoft.UI.Xaml.Media.Brush)res["AAWarningBorderBrush"],
            BorderThickness = new(1),
            CornerRadius = (CornerRadius)res["AASettingsCardCornerRadius"],
        };
        var check = new Button { Content = Loc.Get("Store_CheckForUpdates"), Style = (Style)res["AAButtonStyle"] };
        // The handler does nothing when the app has no main window.
        check.Click += async (_, _) =>
        {
            if (((App)Application.Current).MainWindow is { } window)
            {
                await window.CheckForUpdatesFromPaletteAsync();
            }
        };
        _needsApp.ActionButton = check;
        DetailHost.Children.Add(_needsApp);

        var main = new StackPanel { Spacing = 24 };
        // With no description paragraphs the summary stands in, so About is never empty.
        IReadOnlyList<string> about = entry.Description.Count > 0 ? entry.Description : [entry.Summary];
        main.Children.Add(Section(Loc.Get("Store_About"), Paragraphs(about)));
        if (entry.Screenshots.Count > 0)
        {
            main.Children.Add(Screenshots(entry, windowed));
        }
        if (entry.WhatsNew.Count > 0)
        {
            main.Children.Add(Section(Loc.Format("Store_WhatsNewIn", entry.Version), Bullets(entry.WhatsNew)));
        }

        // What someone skimming decides by, beside the prose: what the plugin brings them, and
        // what it asks for.
        var facts = new StackPanel { Spacing = 12 };
        AutomationProperties.SetName(facts, Loc.Get("Store_FactsName"));
        AutomationProperties.SetLandmarkType(facts, Microsoft.UI.Xaml.Automation.Peers.AutomationLandmarkType.Custom);
        var benefits = new StackPanel { Spacing = 10 };
        benefits.Children.Add(Heading(Loc.Get("Store_WillBeAbleTo"), size: 14));
        foreach (var line in Plugins.PermissionText.ConsentLines(entry.Permissions))
        {
            benefits.Children.Add(Dot(line));
        }
        facts.Children.Add(Card(benefits));

        var grid = new Grid { ColumnSpacing = 16, RowSpacing = 8 };
        grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });
        // Created first to keep a reference for UpdateDynamic, but placed in row 3; Fact adds rows
        // up to the one asked for, so the visual order is version, size, requires, installed
        // regardless of call order.
        _installedFact = Fact(grid, 3, Loc.Get("Store_FactInstalled"), "");
        Fact(grid, 0, Loc.Get("Store_FactVersion"), entry.Version.ToString());
        Fact(grid, 1, Loc.Get("Store_FactSize"), StoreService.FormatSize(entry.DownloadSize));
        Fact(grid, 2, Loc.Get("Store_FactRequires"), Loc.Format("Store_RequiresValue", StorePresenter.Short(entry.MinAppVersion)));
        facts.Children.Add(Card(grid));

        // One column below Medium, with the facts under the main column.
        var columns = new Grid { ColumnSpacing = 24, RowSpacing = 24 };
        // Recorded from the same value that picks the layout below, so the checks always see what
        // was actually built.
        TwoColumns = wide;
        if (wide)
        {
            columns.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });
            // The side column takes a fixed width from resources; the main column takes the rest.
            columns.ColumnDefinitions.Add(new() { Width = new GridLength((double)res["AAStoreDetailSideWidth"]) });
            Grid.SetColumn(facts, 1);
        }
        else
        {
            columns.RowDefinitions.Add(new() { Height = GridLength.Auto });
            columns.RowDefinitions.Add(new() { Height = GridLength.Auto });
            Grid.SetRow(facts, 1);
        }
        columns.Children.Add(main);
        columns.Children.Add(facts);
        DetailHost.Children.Add(columns);
    }

    private StackPanel Screenshots(StoreEntry entry, bool narrow)
    {
        var res = Application.Current.Resources;
        var strip = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10, Padding = new(0, 0, 0, 4) };
        var scroller = new ScrollViewer
        {
            Content = strip,
            HorizontalScrollMode = ScrollMode.Enabled,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollMode = ScrollMode.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
        };
        var section = Section(Loc.Get("Store_Screenshots"), scroller);
        // The frame height follows at 16:9, for example 260 wide gives 146.25 tall.
        var width = narrow ? 220 : 260;
        var buttons = new List<Button>();

        // A screenshot that cannot be fetched or decoded drops out, and the section with it once
        // none is left.
        async Task LoadAsync(Uri url, Image image, Button button)
        {
            var path = await _store.Client.GetImageAsync(url);
            if (path is null)
            {
                button.Visibility = Visibility.Collapsed;
                // Checked after each failure, so the section collapses only once every screenshot
                // is gone, whichever order the loads finish in.
                if (buttons.All(b => b.Visibility == Visibility.Collapsed))
                {
                    section.Visibility = Visibility.Collapsed;
                }
                return;
            }
            // Decoded at 520 pixels, twice the 260 wide frame, to stay sharp on a high density
            // display without decoding the full image.
            var bitmap = new BitmapImage { DecodePixelWidth = 520 };
            // A fetched file that fails to decode hides only its own button; unlike a fetch
            // failure, this path does not collapse the section.
            bitmap.ImageFailed += (_, _) => button.Visibility = Visibility.Collapsed;
            bitmap.UriSource = new Uri(path);
            image.Source = bitmap;
        }

        for (var i = 0; i < entry.Screenshots.Count; i++)
        {
            // Copied so each click handler captures its own screenshot index rather than the loop
            // variable.
            var index = i;
            var image = new Image { Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill };
            var frame = new Border
            {
                Width = width,
                Height = width * 9 / 16d,
                CornerRadius = new(8),
                BorderBrush = (Microsoft.UI.Xaml.Media.Brush)res["AAStrokeOverlayBrush"],
                BorderThickness = new(1),
                Background = (Microsoft.UI.Xaml.Media.Brush)res["AADetailPaneFillBrush"],
                Child = image,
            };
            var button = new Button
            {
                Style = (Style)res["AAPlainButtonStyle"],
                Content = frame,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            AutomationProperties.SetName(button, Loc.Format("Store_ScreenshotName", i + 1, entry.Screenshots.Count));
            button.Click += (_, _) => _ = OpenViewerAsync(entry, index);
            strip.Children.Add(button);
            buttons.Add(button);
            // Not awaited, so the strip appears at once and each image fills in as it arrives.
            _ = LoadAsync(entry.Screenshots[i], image, button);
        }
        // Replaced on every build so the checks never hold buttons from a previous layout.
        ScreenshotButtons = buttons;
        return section;
    }

    private async Task OpenViewerAsync(StoreEntry entry, int index)
    {
        if (((App)Application.Current).MainWindow is not { } window)
        {
            return;
        }
        var res = Application.Current.Resources;

        var image = new Image { Stretch = Microsoft.UI.Xaml.Media.Stretch.Uniform };

        // Held to 16:9 as its width changes. Neither the image nor its frame asks for a size, so
        // without this the frame cannot tell how tall the image is.
        var frame = new Border
        {
            CornerRadius = new(6),
            BorderBrush = (Microsoft.UI.Xaml.Media.Brush)res["AAStrokeOverlayBrush"],
            BorderThickness = new(1),
            Background = (Microsoft.UI.Xaml.Media.Brush)res["AADetailPaneFillBrush"],
            Child = image,
        };
        frame.SizeChanged += (_, e) =>
        {
            // The width settles, and the image inside reports again: only chase a real change.
            if (Math.Abs(e.NewSize.Width - e.PreviousSize.Width) > 0.5)
            {
                // For example a width of 1280 gives a height of 720.
                frame.Height = e.NewSize.Width * 9 / 16;
            }
        };

        var label = new TextBlock
        {
            FontSize = 12,
            Foreground = (Microsoft.UI.Xaml.Media.Brush)res["AATextTertiaryBrush"],
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        var content = new StackPanel { Spacing = 10 };
        content.Children.Add(frame);
        content.Children.Add(label);

        var count = entry.Screenshots.Count;
        DialogSession? session = null;

        // Moves to a screenshot, clamped to the range, and refreshes the buttons once its image
        // is in.
        async Task Go(int i)
        {
            // Clamping keeps the index valid even if a button or key asks past either end.
            index = Math.Clamp(i, 0, count - 1);
            label.Text = Loc.Format("Store_ScreenshotLabel", index + 1, count);
            var url = await _store.Client.GetImageAsync(entry.Screenshots[index]);
            // Fit to the window rather than held at its decoded size: a phone screenshot is
            // taller than the window and would otherwise push the buttons off the bottom.
            image.Source = url is null ? null : new BitmapImage(new Uri(url)) { DecodePixelWidth = 1440 };
            Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(image, label.Text);
            // Null on the first call, which runs before the dialog opens; Spec reads index, so the
            // previous and next buttons are disabled correctly at either end each time it is
            // rebuilt.
            session?.Update(Spec());
        }

        DialogSpec Spec() => new(
            entry.Name,
            null,
            [
                new("previous", Loc.Get("Store_Previous"), DialogButtonKind.Normal, false, () => Go(index - 1), index == 0),
                new("next", Loc.Get("Store_Next"), DialogButtonKind.Normal, false, () => Go(index + 1), index == count - 1),
                new("close", Loc.Get("Store_Close"), DialogButtonKind.Primary, true, null, false),
            ],
            null,
            null,
            null,
            content,
            true,
            "close",
            (double)res["AAScreenshotViewerWidth"],
            null,
            false);

        // The first image loads before the dialog opens, so the dialog never shows an empty frame.
        await Go(index);
        session = await window!.OpenDialogAsync(Spec());

        // Arrow keys move through the screenshots, so a keyboard user need not reach for the
        // buttons.
        session.Dialog.PreviewKeyDown += (_, e) =>
        {
            // Only handled when a move is possible, so at either end the key is left to the
            // dialog.
            if (e.Key == VirtualKey.Left && index > 0)
            {
                e.Handled = true;
                _ = Go(index - 1);
            }
            else if (e.Key == VirtualKey.Right && index < count - 1)
            {
                e.Handled = true;
                _ = Go(index + 1);
            }
        };
        await session.Completion;
    }

    // -- Dynamic state: on Changed and on the version/breakpoint arrivals -------------------

    private void UpdateDynamic(StoreEntry entry)
    {
        var windowed = _layout.Current is Breakpoint.Compact;
        var state = StorePresenter.Shown(_store, entry);
        var busy = StorePresenter.Busy(_store, entry);

        var shown = new List<FrameworkElement>();
        if (busy is not null)
        {
            _progress.Visibility = Visibility.Visible;
            _progress.Update(busy);
            _primaryWrapper.Visibility = Visibility.Collapsed;
            shown.Add(_progress);
        }
        else
        {
            _progress.Visibility = Visibility.Collapsed;
            _primaryWrapper.Visibility = Visibility.Visible;
            // The primary action is rebuilt every update, because its text and enabled state
            // follow the plugin's current state.
            var primary = StorePresenter.Action(_store, entry, state, true);
            StorePresenter.ActionButton(primary, _primary);
            _primary.Height = 36;
            _primary.MinWidth = 120;
            // The tooltip sits on the wrapper, not the button, so it still shows when the button
            // is disabled; the tooltip is only set when the action is disabled.
            StorePresenter.SetWrapperTooltip(_primaryWrapper, primary.Enabled ? null : primary.Tooltip);
            shown.Add(_primaryWrapper);
        }

        // Open needs an installed, enabled plugin and no running operation.
        var canOpen = busy is null && state is StorePluginState.Installed
         && _store.InstalledInfoOf(entry.Id) is { Enabled: true };
        _secondary.Visibility = canOpen ? Visibility.Visible : Visibility.Collapsed;

        // Set unconditionally so a reused page does not carry the previous plugin's name.
        AutomationProperties.SetName(_secondary, Loc.Format("Store_OpenName", entry.Name));
        if (canOpen)
        {
            shown.Add(_secondary);
        }

        // Columns are rebuilt to match only the visible verbs, so a collapsed one leaves no gap:
        // windowed, each takes an equal star share of the row; otherwise each sizes to itself and
        // the group sits right.
        _actions.ColumnDefinitions.Clear();
        _actions.HorizontalAlignment = windowed ? HorizontalAlignment.Stretch : HorizontalAlignment.Right;
        for (var i = 0; i < shown.Count; i++)
        {
            _actions.ColumnDefinitions.Add(new()
            {
                Width = windowed ? new GridLength(1, GridUnitType.Star) : GridLength.Auto,
            });
            Grid.SetColumn(shown[i], i);
            shown[i].HorizontalAlignment = windowed ? HorizontalAlignment.Stretch : HorizontalAlignment.Left;
        }
        _primary.HorizontalAlignment = windowed ? HorizontalAlignment.Stretch : HorizontalAlignment.Left;

        // Null only before the first Build, which always runs ahead of this method in Render.
        if (_needsApp is not null)
        {
            // Shown only when the plugin's minimum app version is greater than this app's.
            _needsApp.Visibility = entry.MinAppVersion.CompareTo(StoreService.AppVersion) > 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
        if (_installedFact is not null)
        {
            var info = _store.InstalledInfoOf(entry.Id);
            // With a pending version the row shows both, the running version and the one waiting
            // to take over.
            _installedFact.Text = info is null
                ? Loc.Get("Store_InstalledNo")
                : info.PendingVersion is { } pending
                    ? Loc.Format("Store_InstalledPending", info.Version, pending)
                    : Loc.Format("Store_InstalledVersion", info.Version);
        }
    }

    // -- Shared pieces ----------------------------------------------------------------------

    // The accessibility heading level comes from where it is applied, not from how large it sits.
    private static TextBlock Heading(string text, double size = 16) =>
        new()
        {
            Text = text,
            FontSize = size,
            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap,
        };

    /// <summary>
    /// A labelled section as its own stack. The heading is named for assistive technology too,
    /// so a screen reader steps a section at a time rather than through one long page.
    /// </summary>
    private static StackPanel Section(string title, UIElement body)
    {
        var heading = Heading(title);
        AutomationProperties.SetHeadingLevel(heading, Microsoft.UI.Xaml.Automation.Peers.AutomationHeadingLevel.Level2);
        return new()
        {
            Spacing = 8,
            Children = { heading, body },
        };
    }

    private static StackPanel Paragraphs(IEnumerable<string> paragraphs)
    {
        var body = new StackPanel { Spacing = 10 };
        foreach (var paragraph in paragraphs)
        {
            body.Children.Add(new TextBlock
            {
                Text = paragraph,
                FontSize = 14,
                LineHeight = 22,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 640,
                HorizontalAlignment = HorizontalAlignment.Left,
                Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AATextSecondaryBrush"],
            });
        }
        return body;
    }

    /// <summary>
    /// A run of listed lines. Each is its own text block so a long line still wraps under its
    /// own margin rather than against the column edge.
    /// </summary>
    private static StackPanel Bullets(IEnumerable<string> lines)
    {
        var body = new StackPanel { Spacing = 6 };
        foreach (var line in lines)
        {
            var row = new Grid { ColumnSpacing = 10, MaxWidth = 640, HorizontalAlignment = HorizontalAlignment.Left };
            row.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });

            row.Children.Add(new TextBlock
            {
                Text = "•",
                FontSize = 14,
                Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AATextTertiaryBrush"],
            });
            var text = new TextBlock
            {
                Text = line,
                FontSize = 14,
                LineHeight = 21,
                TextWrapping = TextWrapping.Wrap,
                Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AATextSecondaryBrush"],
            };
            Grid.SetColumn(text, 1);
            row.Children.Add(text);

            body.Children.Add(row);
        }
        return body;
    }

    /// <summary>One consequence line: what the user's consent is asking for.</summary>
    private static Grid Dot(string line)
    {
        var res = Application.Current.Resources;
        var row = new Grid { ColumnSpacing = 10 };
        row.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });

        row.Children.Add(new TextBlock
        {
            Text = "·",
            FontSize = 13,
            FontWeight = Microsoft.UI.Text.FontWeights.Bold,
            Foreground = (Microsoft.UI.Xaml.Media.Brush)res["AAAccentBrush"],
        });
        var text = new TextBlock { Text = line, FontSize = 13, LineHeight = 18, TextWrapping = TextWrapping.Wrap };
        Grid.SetColumn(text, 1);
        row.Children.Add(text);
        return row;
    }

    /// <summary>
    /// A card in the window's own card fill and stroke.
    /// </summary>
    private static Border Card(UIElement child)
    {
        var res = Application.Current.Resources;
        return new()
        {
            Background = (Microsoft.UI.Xaml.Media.Brush)res["AACardFillBrush"],
            BorderBrush = (Microsoft.UI.Xaml.Media.Brush)res["AAStrokeCardBrush"],
            BorderThickness = new(1),
            CornerRadius = new(8),
            Padding = new(16),
            Child = child,
        };
    }

    /// <summary>
    /// Adds any missing Auto rows up to the one asked for, so facts can be placed in any order; the
    /// value column wraps while the label column keeps its width.
    /// </summary>
    private static TextBlock Fact(Grid grid, int row, string label, string value)
    {
        while (grid.RowDefinitions.Count <= row)
        {
            grid.RowDefinitions.Add(new() { Height = GridLength.Auto });
        }
        var key = new TextBlock
        {
            Text = label,
            FontSize = 13,
            Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AATextTertiaryBrush"],
        };
        var content = new TextBlock { Text = value, FontSize = 13, TextWrapping = TextWrapping.Wrap };
        Grid.SetRow(key, row);
        Grid.SetRow(content, row);
        Grid.SetColumn(content, 1);
        grid.Children.Add(key);
        grid.Children.Add(content);
        return content;
    }
}

/*
 * Runs the upgrade wizard by rebuilding a single card panel from scratch whenever the screen
 * changes, the layout breakpoint changes, or the upgrade service reports progress. ShowAsync sets
 * Screen and fetches the offered tools on first need. It then calls Render, which clears the card
 * and hands off to one Build method per screen. Each Build method appends its rows and a footer
 * and sets _primary, the button FocusPrimary then focuses. Choices that must outlive a rebuild
 * (checked tools, open disclosures, the start-with-Windows box) live in page fields, while the
 * work's progress is re-read from the service's State on every render. Event handlers are attached
 * on navigating in and removed on navigating out, and service events raised off the UI thread are
 * re-posted to the dispatcher.
 */
using System.CodeDom.Compiler;
using System.Globalization;
using System.Numerics;
using System.Threading.Tasks;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.App.Services.Upgrade;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Brush = Microsoft.UI.Xaml.Media.Brush;

namespace ArtistAssistant.App.Pages;

/// <summary>
/// The upgrade assistant from 5.x: a wizard of its own, one screen at a time, full width.<br/>
/// The work itself does not depend on the page existing. It lives in
/// <see cref="UpgradeService"/>; this page only reads its state and renders it. So leaving it stops
/// nothing, and reaching it again comes back to where the work stands. There are two doors in:
/// <see cref="UpgradeScreen.Welcome"/> for a fresh upgrade, <see cref="UpgradeScreen.Resume"/> for one
/// that was left before it was done.
/// </summary>
public sealed partial class UpgradePage : Page
{
    /// <summary>
    /// The services are resolved once, when the page object is created, and are held for the page's
    /// lifetime.
    /// </summary>
    private readonly UpgradeService _upgrade = App.GetService<UpgradeService>();
    private readonly LayoutService _layout = App.GetService<LayoutService>();
    private readonly IMotion _motion = App.GetService<IMotion>();
    private readonly ILauncher _launcher = App.GetService<ILauncher>();
    /// <summary>
    /// Ids of the checked tools. When the tool list first loads, every offered tool is added here.
    /// The tools-screen checkboxes add and remove ids, and the install button reads the set. It
    /// sits in a field because every Render throws the checkboxes away.
    /// </summary>
    private readonly HashSet<string> _selected = [];
    /// <summary>
    /// Ids whose permission disclosure is expanded on the tools screen. The link under each tool
    /// toggles membership, and the next render reads it.
    /// </summary>
    private readonly HashSet<string> _permissionsOpen = [];

    /// <summary>
    /// Stays null until the first fetch in ShowAsync. That null is the only trigger for the fetch,
    /// so once the list is set it is never asked for again.
    /// </summary>
    private IReadOnlyList<UpgradeTool>? _tools;
    /// <summary>
    /// Cleared at the start of every Render and set by whichever Build method runs. FocusPrimary
    /// does nothing while it is null.
    /// </summary>
    private Button? _primary;
    /// <summary>
    /// The heading most recently made by Title. It feeds TitleText and the screen-reader
    /// announcement in FocusPrimary. Render does not clear it, so it keeps the previous heading
    /// until the new screen builds its own.
    /// </summary>
    private TextBlock? _title;
    /// <summary>
    /// The start-with-Windows choice, passed to Begin when the install starts. It is reset to true
    /// when the tools load. It is only shown as a checkbox when the scan found the earlier install
    /// starting with Windows, but its value is passed either way.
    /// </summary>
    private bool _startup = true;

    public UpgradePage()
    {
        InitializeComponent();

        // The host is never shorter than the visible area of the scroller.
        Scroller.SizeChanged += (_, e) => Host.MinHeight = e.NewSize.Height;
    }

    // The screen the page is showing.
    public UpgradeScreen Screen { get; private set; }

    /// <summary>
    /// Null until the first screen with a heading has been built.
    /// </summary>
    public string? TitleText => _title?.Text;

    // The control that should have focus as the screen settles. Not to be kept: a rebuild puts a new
    // one in its place.
    public Button? PrimaryButton => _primary;

    // The tools the manifest offered.
    public IReadOnlyList<UpgradeTool> Tools => _tools ?? [];

    // What is checked on the tools screen, and the card itself.
    public IReadOnlyCollection<string> Selected => _selected;

    /// <summary>
    /// Exposes the XAML card that every Build method fills and Render clears.
    /// </summary>
    public FrameworkElement CardPanel => Card;

    /// <summary>
    /// The app's main window. Both ways out of the upgrade (fresh start, finish or later) go
    /// through it.
    /// </summary>
    private static MainWindow Window => ((App)Microsoft.UI.Xaml.Application.Current).MainWindow;

    /// <summary>
    /// Looks up a resource by key and casts it directly, so every key passed here must name a Brush
    /// resource.
    /// </summary>
    private static Brush B(string key) => (Brush)Microsoft.UI.Xaml.Application.Current.Resources[key];

    /// <summary>
    /// True only at the Compact breakpoint. Builds read it for sizes, padding and the footer
    /// layout. Because a breakpoint change calls Render, crossing one redraws with the other sizes.
    /// </summary>
    private bool Narrow => _layout.Current == Breakpoint.Compact;

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Subscribed here and removed in OnNavigatedFrom, so the page only follows layout and
        // upgrade changes while it is the page shown.
        _layout.Changed += OnLayoutChanged;
        _upgrade.Changed += OnUpgradeChanged;
        // The navigation parameter picks the door in. Anything that is not an UpgradeScreen,
        // including no parameter, opens Welcome. The first draw is not animated, and the returned
        // task is not awaited.
        _ = ShowAsync(e.Parameter is UpgradeScreen value ? value : UpgradeScreen.Welcome, animate: false);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        _layout.Changed -= OnLayoutChanged;
        // Unsubscribing matches the subscription in OnNavigatedTo. A later visit subscribes again,
        // so handlers do not pile up across visits.
        _upgrade.Changed -= OnUpgradeChanged;
    }

    /// <summary>
    /// A breakpoint change redraws the current screen with the other sizes, without animation and
    /// without restoring focus.
    /// </summary>
    private void OnLayoutChanged(object? sender, Breakpoint e) => Render(animate: false);

    // Only the progress and finish screens follow the work as it moves.
    private void OnUpgradeChanged(object? sender, EventArgs e)
    {
        // Changed may be raised on a worker thread. The handler re-posts itself to the page's
        // dispatcher and returns, so the check and the redraw below run on the UI thread.
        if (!DispatcherQueue.HasThreadAccess)
        {
            DispatcherQueue.TryEnqueue(() => OnUpgradeChanged(sender, e));
            return;
        }

        if (Screen is UpgradeScreen.Progress or UpgradeScreen.Done)
        {
            // keepFocus lets a redraw in the middle of the run put the keyboard back on the
            // equivalent control, for example the same tool's retry button.
            Render(animate: false, keepFocus: true);
        }
    }

// Shows a screen. The tools are asked for once, the first time anything needs them, but not in a
    // constructor: this shows that it is working while the window is up.
    public async Task ShowAsync(UpgradeScreen screen, bool animate = true)
    {
        // Screen is set before any await, so a progress event arriving during the fetch sees the
        // new screen and does not redraw the old one.
        Screen = screen;
        // The pattern reads as (Welcome or Tools) and then && _tools == null. Only those two
        // screens list the offered tools, and the fetch runs on the first visit to either of them.
        if (screen is UpgradeScreen.Welcome or UpgradeScreen.Tools && _tools == null)
        {
            Card.Children.Clear();
            // A spinner holds the card while the tool list is fetched.
            Card.Children.Add(new ProgressRing { IsActive = true, Width = 32, Height = 32, HorizontalAlignment = HorizontalAlignment.Center });
            // The Progress, Done and Resume screens never wait here: they build their rows from
            // the service's State rather than from this list.
            _tools = await _upgrade.ToolsAsync();

            // What is checked before anyone opens the list: every tool the manifest offers.
            foreach (var tool in _tools) _selected.Add(tool.Id);
            // Reset together with the first selection, so the defaults on the tools screen are
            // everything checked and start-with-Windows on.
            _startup = true;
        }
        // Render runs before FocusPrimary so that _primary already points at the new screen's
        // button when focus is moved.
        Render(animate);
        FocusPrimary();
    }

    // Draws the current screen.
    private void Render(bool animate, bool keepFocus = false)
    {
        // Where focus is, if it is inside this screen. Rebuilding the card discards every control, so
        // the tag each control carries is what finds its replacement.
        string? focusedTag = null;
        // Focus is only carried across when the caller asks and the page is in a XAML tree. Only a
        // focused element whose Tag is a string can be found again. Untagged controls lose focus
        // on a redraw.
        if (keepFocus && XamlRoot is { } root && FocusManager.GetFocusedElement(root) is FrameworkElement focused)
        {
            focusedTag = focused.Tag as string;
        }

        // Every Build method appends to the card, so without this clear the screens would stack on
        // top of each other.
        Card.Children.Clear();
        // Compact gets 16 on every side. Wider layouts get 24 at the sides and 32 at top and
        // bottom.
        Card.Padding = Narrow ? new Thickness(16) : new Thickness(24, 32, 24, 32);
        // Cleared so that focus is never sent to a button from a discarded screen. Each of the
        // five Build methods below sets it again.
        _primary = null;

        switch (Screen)
        {
            case UpgradeScreen.Welcome: BuildWelcome(); break;
            case UpgradeScreen.Tools: BuildTools(); break;
            case UpgradeScreen.Progress: BuildProgress(); break;
            case UpgradeScreen.Done: BuildDone(); break;
            case UpgradeScreen.Resume: BuildResume(); break;
        }

        // Only an animated ShowAsync plays the entrance. Redraws from layout, progress or checkbox
        // changes pass false, so the card does not jump while the user works in it.
        if (animate) AnimateIn();

        if (focusedTag != null)
        {
            // Finds the first control in the new card whose tag matches. This is why tags such as
            // "tool:" plus id and "perms:" plus id include the tool's id. Focus is posted to the
            // dispatcher rather than set during the rebuild.
            var again = MainWindow.Descendants(Card).OfType<Control>().FirstOrDefault(c => c.Tag as string == focusedTag);
            if (again != null)
                DispatcherQueue.TryEnqueue(() => again.Focus(FocusState.Programmatic));
        }
    }

    // Moves the keyboard to the screen's main button and has a screen reader announce the screen's
    // heading. A button rather than the heading: it says what it is and that it may be pressed. Where
    // the button is not loaded yet, this waits for it once.
    public void FocusPrimary()
    {
        // The button is captured now. A rebuild that later replaces _primary does not change which
        // button this call focuses.
        var target = _primary;
        if (target == null) return;
        // A loaded button is focused on the next dispatcher turn. An unloaded one waits for its
        // Loaded event below.
        if (target.IsLoaded)
        {
            DispatcherQueue.TryEnqueue(Settle);
            return;
        }

        // The handler removes itself when it first runs, so one call to FocusPrimary settles focus
        // at most once.
        RoutedEventHandler? onLoaded = null;
        onLoaded = (_, _) =>
        {
            target.Loaded -= onLoaded;
            DispatcherQueue.TryEnqueue(Settle);
        };
        target.Loaded += onLoaded;

        void Settle()
        {
            target.Focus(FocusState.Programmatic);
            // The announcement carries the heading's text and goes out through the button's
            // automation peer. If the peer is null, nothing is announced. ImportantMostRecent lets
            // a newer announcement replace an older one, and the last argument names this kind of
            // notice.
            if (_title != null) FrameworkElementAutomationPeer.FromElement(target)?
                   .RaiseNotificationEvent(AutomationNotificationKind.Other, AutomationNotificationProcessing.ImportantMostRecent, _title.Text, "ArtistAssistant.Upgrade");
        }
    }

    private void AnimateIn()
    {
        var duration = _motion.Slow;
        // A zero Slow duration from the motion service turns the entrance off entirely. The card
        // then simply appears.
        if (duration == TimeSpan.Zero) return;
        // Translation must be enabled on the element before its composition visual can animate the
        // "Translation" property used below.
        ElementCompositionPreview.SetIsTranslationEnabled(Card, true);
        var visual = ElementCompositionPreview.GetElementVisual(Card);
        var compositor = visual.Compositor;
        // Opacity and a rise together, on the same deceleration.
        var fade = compositor.CreateScalarKeyFrameAnimation();
        fade.InsertKeyFrame(0, 0);
        fade.InsertKeyFrame(1, 1, _motion.Decelerate(compositor));
        fade.Duration = duration;
        var rise = compositor.CreateVector3KeyFrameAnimation();
        // The card starts 16 pixels below its place and rises to rest while fading from 0 to 1
        // opacity.
        rise.InsertKeyFrame(0, new Vector3(0, 16, 0));
        rise.InsertKeyFrame(1, Vector3.Zero, _motion.Decelerate(compositor));
        rise.Duration = duration;
        // Both animations start on the same visual with the same duration and easing, so the fade
        // and the rise finish together.
        visual.StartAnimation("Opacity", fade);
        visual.StartAnimation("Translation", rise);
    }

    private TextBlock Title(string text, bool centered)
    {
        // Storing the heading here is what makes it the one FocusPrimary announces. Each Build
        // method calls Title exactly once.
        _title = new()
        {
            Text = text,
            FontFamily = (FontFamily)Microsoft.UI.Xaml.Application.Current.Resources["AADisplayFontFamily"],
            FontSize = Narrow ? 24 : 28,
            FontWeight = FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = centered ? TextAlignment.Center : TextAlignment.Left,
            HorizontalAlignment = centered ? HorizontalAlignment.Center : HorizontalAlignment.Left,
        };
        // A heading — it is what a screen reader finds first on this card.
        AutomationProperties.SetHeadingLevel(_title, AutomationHeadingLevel.Level1);
        return _title;
    }

    /// <summary>
    /// With the default infinite maxWidth the text takes the card's width. The welcome and resume
    /// screens cap it at 480 so centred text stays readable.
    /// </summary>
    private static TextBlock Body(string text, bool centered = false, double maxWidth = double.PositiveInfinity) => new()
    {
        Text = text,
        FontSize = 14,
        LineHeight = 22,
        TextWrapping = TextWrapping.Wrap,
        MaxWidth = maxWidth,
        TextAlignment = centered ? TextAlignment.Center : TextAlignment.Left,
        HorizontalAlignment = centered ? HorizontalAlignment.Center : HorizontalAlignment.Left,
        Foreground = B("AATextSecondaryBrush"),
    };

    /// <summary>
    /// The brush is a resource key, looked up through B. It defaults to the tertiary text colour.
    /// </summary>
    private static TextBlock Small(string text, string brush = "AATextTertiaryBrush") => new()
    {
        Text = text,
        FontSize = 12.5,
        LineHeight = 18,
        TextWrapping = TextWrapping.Wrap,
        Foreground = B(brush),
    };

    /// <summary>
    /// A semibold, wrapping line used for names and point headings.
    /// </summary>
    private static TextBlock Bold(string text) => new() { Text = text, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap };

    // One row of the tool list, and one row of what became of it.
    private static Border Row(UIElement child, string border = "AAStrokeCardBrush", Thickness? padding = null) => new()
    {
        Background = B("AACardFillBrush"),
        BorderBrush = B(border),
        BorderThickness = new Thickness(1),
        CornerRadius = new CornerRadius(8),
        Padding = padding ?? new Thickness(14, 10, 14, 10),
        Child = child,
    };

    /// <summary>
    /// The SVG is rasterized at 128 pixels for a 64-pixel box, twice the displayed size.
    /// </summary>
    private static Image AppIcon() => new()
    {
        Width = 64,
        Height = 64,
        HorizontalAlignment = HorizontalAlignment.Center,
        Source = new SvgImageSource(new Uri("ms-appx:///Assets/AppIcon.svg")) { RasterizePixelWidth = 128, RasterizePixelHeight = 128 },
    };

    // A button in the app's own style, the accent one for what carries the screen forward.
    private Button ActionButton(string label, bool accent, Action click, string? tag = null)
    {
        // The accent flag chooses between two app button styles. The tag is what Render uses to
        // refocus this button after a rebuild, and a null tag means the button is not refocused.
        var button = new Button { Content = label, Style = (Style)Microsoft.UI.Xaml.Application.Current.Resources[accent ? "AAAccentButtonStyle" : "AAButtonStyle"], Height = 36, MinWidth = 120, Tag = tag };
        // The click calls the given action with no arguments, so each screen bakes whatever it
        // needs into the lambda.
        button.Click += (_, _) => click();
        return button;
    }

    // The bar along the bottom of a screen's card: an optional note and the screen's buttons.
    private void Footer(string? left, params Button[] buttons)
    {
        // Wide, the note fills the first column and the buttons keep their natural widths beside it.
        // Narrow, the note takes a row of its own above the buttons, which share the width equally.
        var bar = new Grid { ColumnSpacing = 8, RowSpacing = 8, Margin = new Thickness(0, 4, 0, 0) };
        // Narrow example, with a note and two buttons: two Auto rows and two star columns. The
        // note spans both columns in row 0, and the buttons sit side by side in row 1. Without a
        // note there is a single row.
        if (Narrow)
        {
            int row = 0;
            if (left != null)
            {
                bar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var note = Small(left);
                // The note spans as many columns as there are buttons, so it reaches across the
                // full bar.
                Grid.SetColumnSpan(note, buttons.Length);
                bar.Children.Add(note);
                row = 1;
            }
            bar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < buttons.Length; i++)
            {
                bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                buttons[i].HorizontalAlignment = HorizontalAlignment.Stretch;
                // MinWidth is zeroed so that equal star columns can shrink below the 120 that
                // ActionButton sets.
                buttons[i].MinWidth = 0;
                Grid.SetColumn(buttons[i], i);
                Grid.SetRow(buttons[i], row);
                bar.Children.Add(buttons[i]);
            }
        }
        else
        {
            // Wide example, with two buttons: columns are star, Auto, Auto. The note, if any,
            // fills column 0, and the buttons sit in columns 1 and 2, so the last button passed
            // ends up rightmost.
            bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            if (left != null)
            {
                var note = Small(left);
                note.VerticalAlignment = VerticalAlignment.Center;
                bar.Children.Add(note);
            }
            for (int i = 0; i < buttons.Length; i++)
            {
                bar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(buttons[i], i + 1);
                bar.Children.Add(buttons[i]);
            }
        }

        // The footer is appended last, so every screen must build it after its other content.
        Card.Children.Add(bar);
    }

    // One tool's tile: its store tile where it has a store entry, and the plugin placeholder where it
    // has none.
    private static FrameworkElement Tile(StoreService store, UpgradeTool tool, double size)
        => tool.Entry is { } entry ? StorePresenter.Tile(store, entry, size) : PluginTile.Create(true, size);

    // The same tile, for the things the run does that are not one of the offered tools.
    private static FrameworkElement SystemTile(string glyph)
    {
        // Sized at 32 pixels like the store tiles in the progress rows, so both kinds of row line
        // up.
        var tile = new Border
        {
            Width = 32,
            Height = 32,
            CornerRadius = new CornerRadius(8),
            Background = B("AAControlFillBrush"),
            Child = new FontIcon { Glyph = glyph, FontSize = 16, Foreground = B("AATextSecondaryBrush") },
        };
        // The Raw view keeps this decorative tile out of the content and control views, so a
        // screen reader reads the row's name rather than the icon.
        AutomationProperties.SetAccessibilityView(tile, AccessibilityView.Raw);
        return tile;
    }

    // ── The screens ───────────────────────────────────────────────────

    // The door into the whole of it: what the upgrade brings, and what happens to the old version.
    private void BuildWelcome()
    {
        // The new product name is fed into both the title and body formats.
        var who = Loc.Get("App_NewName");
        // The count picks one of three strings: 0 gives the "none" text, 1 the "one" text, and any
        // larger count, such as 3, is formatted into the "many" text.
        var brings = Tools.Count;
        // The final point describes removal of the old version when it can be removed or is not
        // installed. Otherwise the preview wording is shown.
        var offersRemoval = _upgrade.Install.CanRemove || !_upgrade.Install.IsInstalled;
        var panel = new StackPanel { Spacing = 14, HorizontalAlignment = HorizontalAlignment.Center };
        panel.Children.Add(AppIcon());
        panel.Children.Add(Title(Loc.Format("Upgrade_WelcomeTitle", who), centered: true));
        panel.Children.Add(Body(Loc.Format("Upgrade_WelcomeBody", who), centered: true, maxWidth: 480));
        Card.Children.Add(panel);

        var line = new StackPanel { Spacing = 10 };
        line.Children.Add(Point(Severity.Info, Loc.Get("Upgrade_Point1_Title"), brings switch { 0 => Loc.Get("Upgrade_Point1_None"), 1 => Loc.Get("Upgrade_Point1_One"), _ => Loc.Format("Upgrade_Point1_Many", brings) }));
        line.Children.Add(Point(Severity.Success, Loc.Get("Upgrade_Point2_Title"), Loc.Get("Upgrade_Point2_Text")));
        line.Children.Add(offersRemoval
            ? Point(Severity.Info, Loc.Get("Upgrade_Point3_Title"), Loc.Get("Upgrade_Point3_Text"))
            : Point(Severity.Info, Loc.Get("Upgrade_Point3Preview_Title"), Loc.Get("Upgrade_Point3Preview_Text")));
        Card.Children.Add(line);

        // Set before Footer so that the very same button instance sits in the footer and receives
        // focus. Continuing animates into the tools screen, fetching the tools first if they are
        // not loaded yet.
        _primary = ActionButton(Loc.Get("Upgrade_Continue"), accent: true, () => _ = ShowAsync(UpgradeScreen.Tools));

        // One point of the welcome: its severity mark beside a heading and a line of detail.
        Border Point(Severity icon, string heading, string detail)
        {
            // The severity mark sits in an Auto column, and the heading and detail sit in the star
            // column beside it.
            var row = new Grid { ColumnSpacing = 14 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.Children.Add(new Controls.SeverityIcon { Severity = icon, Size = 22, VerticalAlignment = VerticalAlignment.Top });
            var words = new StackPanel { Spacing = 2 };
            words.Children.Add(Bold(heading));
            var text = Small(detail);
            text.FontSize = 13;
            words.Children.Add(text);
            Grid.SetColumn(words, 1);
            row.Children.Add(words);
            return Row(row, padding: new Thickness(16, 14, 16, 14));
        }

        // Start fresh comes first, so in the wide layout the primary button sits rightmost.
        Footer(null,
            ActionButton(Loc.Get("Upgrade_StartFresh"), accent: false, StartFresh),
            _primary);
    }

    // Brings nothing over and goes straight to a fresh start.
    private void StartFresh()
    {
        // The service is told first, and only then does the window move on to a fresh start.
        _upgrade.StartFresh();
        Window.StartFreshAfterUpgrade();
    }

    private void BuildTools()
    {
        // The store service is looked up on each render. It supplies the tiles and, through the
        // tool entries, sizes and permissions.
        var store = App.GetService<StoreService>();

        var heading = new StackPanel { Spacing = 6 };
        heading.Children.Add(Small(Loc.Get("Upgrade_Step1")));
        heading.Children.Add(Title(Loc.Get("Upgrade_ToolsTitle"), centered: false));
        heading.Children.Add(Body(Loc.Get("Upgrade_ToolsBody")));
        Card.Children.Add(heading);

        // One list of every tool the manifest offers, checkbox first, each with a disclosure of what
        // it may do.
        var list = new StackPanel { Spacing = 6 };
        // The list is named so that a screen reader announces it as one group of tools.
        AutomationProperties.SetName(list, Loc.Get("Upgrade_ToolsGroup"));

        foreach (var tool in Tools)
        {
            // Read once per row while building. Any checkbox change triggers a full re-render, so
            // this value is never stale.
            var selected = _selected.Contains(tool.Id);

            // The tile, the name and what it brings, as the checkbox's content.
            var content = new Grid { ColumnSpacing = 14 };
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            content.Children.Add(Tile(store, tool, 40));
            var words = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
            words.Children.Add(Bold(tool.Name));
            words.Children.Add(Small(tool.Brings));
            Grid.SetColumn(words, 1);
            content.Children.Add(words);

            // IsChecked is set in the initializer, before the handlers are attached, so building
            // the row does not fire them. The "tool:" tag lets Render put focus back on this
            // checkbox after the re-render its own click causes.
            var check = new CheckBox { IsChecked = selected, Content = content, Tag = "tool:" + tool.Id, MinWidth = 0, HorizontalAlignment = HorizontalAlignment.Stretch };
            AutomationProperties.SetName(check, tool.Name);
            AutomationProperties.SetHelpText(check, tool.Brings);

            var id = tool.Id;
            // Each change updates the set and rebuilds the whole card. That keeps the row border,
            // the key note, the summary line and the primary button's label in step with the
            // checks.
            check.Checked += (_, _) => { _selected.Add(id); Render(animate: false, keepFocus: true); };
            check.Unchecked += (_, _) => { _selected.Remove(id); Render(animate: false, keepFocus: true); };

            // Its download size and a disclosure of what it may do, read from its store entry's
            // permissions.
            var disclosure = new FlowPanel { Spacing = 12, RowSpacing = 4, Margin = new Thickness(34, 0, 0, 0) };
            // Only tools with a store entry show a size. Tools without one show just the
            // disclosure link.
            if (tool.Entry is { } storeEntry) disclosure.Children.Add(Small(StoreService.FormatSize(storeEntry.DownloadSize)));
            var showing = _permissionsOpen.Contains(id);
            // The link's text flips between "what it can do" and "hide" depending on whether this
            // tool's disclosure is open.
            var toggle = new HyperlinkButton { Content = Loc.Get(showing ? "Upgrade_Hide" : "Upgrade_WhatItCanDo"), Padding = new Thickness(0), FontSize = 12, FontWeight = FontWeights.SemiBold, Tag = "perms:" + id };
            AutomationProperties.SetName(toggle, Loc.Format("Upgrade_WhatItCanDoName", tool.Name));
            // Whether the disclosure is showing is carried as the item status.
            AutomationProperties.SetItemStatus(toggle, Loc.Get(showing ? "Dialog_DetailsExpanded" : "Dialog_DetailsCollapsed"));
            toggle.Click += (_, _) =>
            {
                // HashSet.Add returns false when the id is already present, so this one line
                // toggles: an absent id is added, and a present one is removed.
                if (!_permissionsOpen.Add(id)) _permissionsOpen.Remove(id);
                Render(animate: false, keepFocus: true);
            };
            disclosure.Children.Add(toggle);

            var rowPanel = new StackPanel { Spacing = 6 };
            rowPanel.Children.Add(check);
            rowPanel.Children.Add(disclosure);
            if (showing)
            {
                var lines = new StackPanel { Spacing = 4, Margin = new Thickness(34, 0, 0, 0) };
                // The permission lines come from the store entry. A tool with no entry passes an
                // empty list.
                foreach (var line in PermissionText.ConsentLines(tool.Entry?.Permissions ?? []))
                    lines.Children.Add(Small("· " + line, "AATextSecondaryBrush"));
                rowPanel.Children.Add(lines);
            }
            // The key note appears only under tools that need keys and are currently checked.
            if (tool.NeedsKeys && selected) rowPanel.Children.Add(KeyNote());
            // The border brush marks whether the row is selected.
            list.Children.Add(Row(rowPanel, selected ? "AARowSelectedBorderBrush" : "AAStrokeCardBrush", new Thickness(14, 12, 14, 12)));
        }

        // Starting with Windows, offered only where the earlier install did, and checked by default.
        if (_upgrade.Scan.RunAtStartup)
        {
            // A divider separates the tool rows from the system option.
            list.Children.Add(new Border { Height = 1, Background = B("AADividerBrush"), Margin = new Thickness(0, 6, 0, 6) });
            var box = new StackPanel { Spacing = 2 };
            box.Children.Add(Bold(Loc.Get("Upgrade_StartWithWindows")));
            box.Children.Add(Small(Loc.Get("Upgrade_StartWithWindowsHint")));
            // Its handlers only store the value and do not re-render, because nothing else on this
            // screen depends on it.
            var sww = new CheckBox { IsChecked = _startup, Content = box, Tag = "startup", HorizontalAlignment = HorizontalAlignment.Stretch };
            AutomationProperties.SetName(sww, Loc.Get("Upgrade_StartWithWindows"));
            sww.Checked += (_, _) => _startup = true;
            sww.Unchecked += (_, _) => _startup = false;
            list.Children.Add(Row(sww, padding: new Thickness(14, 12, 14, 12)));
        }

        Card.Children.Add(list);
        // The note is formatted with the localized folder name.
        Card.Children.Add(Small(Loc.Format("Upgrade_ToolsNote", Loc.Get("Upgrade_FolderName"))));

        // Filtering Tools rather than reading the set keeps the manifest's order and ignores any
        // ids that the manifest did not offer.
        var chosen = Tools.Where(t => _selected.Contains(t.Id)).ToList();
        // Tools without a store entry count as 0. Entries of 1000 and 2500 sum to 3500, which
        // FormatSize then renders.
        var size = chosen.Sum(t => t.Entry?.DownloadSize ?? 0);
        // Zero chosen gives the "nothing selected" line. One chosen gives the total size. More
        // than one gives the count and total, for example 3 and the summed size.
        var summary = chosen.Count switch
        {
            0 => Loc.Get("Upgrade_NothingSelected"),
            1 => Loc.Format("Upgrade_SummaryOne", StoreService.FormatSize(size)),
            _ => Loc.Format("Upgrade_SummaryMany", chosen.Count, StoreService.FormatSize(size)),
        };

        // With nothing checked, the primary button takes the same fresh-start path as the welcome
        // screen's button. Otherwise its label names one tool or the count.
        _primary = chosen.Count == 0
            ? ActionButton(Loc.Get("Upgrade_ContinueWithout"), accent: true, StartFresh)
            : ActionButton(chosen.Count == 1 ? Loc.Get("Upgrade_InstallOne") : Loc.Format("Upgrade_InstallMany", chosen.Count), accent: true, () =>
            {
                // chosen is the list built for this render, which is current because every change
                // re-renders. _startup is read at the moment of the click.
                _upgrade.Begin(chosen, _startup);
                _ = ShowAsync(UpgradeScreen.Progress);
            });

        // Going back keeps _selected and does not refetch, because _tools is already set.
        Footer(summary,
            ActionButton(Loc.Get("Upgrade_Back"), accent: false, () => _ = ShowAsync(UpgradeScreen.Welcome)),
            _primary);
    }

    // The note under a selected tool that needs keys before it can do anything.
    private static Border KeyNote()
    {
        var lockup = new Grid { ColumnSpacing = 10 };
        lockup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        lockup.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // A small icon in the info tag colour sits in the Auto column, with the text wrapping
        // beside it.
        lockup.Children.Add(new FontIcon { Glyph = "\uE8D7", FontSize = 14, Foreground = B("AATagInfoTextBrush"), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 2, 0, 0) });
        var text = Small(Loc.Get("Upgrade_PatreonKeys"), "AATextSecondaryBrush");
        Grid.SetColumn(text, 1);
        lockup.Children.Add(text);
        // The 34 left margin matches the disclosure and permission lines, lining them up under the
        // checkbox's text.
        return new Border { Margin = new Thickness(34, 0, 0, 0), Padding = new Thickness(10, 8, 10, 8), CornerRadius = new CornerRadius(6), Background = B("AAInfoBackgroundBrush"), BorderBrush = B("AAInfoBorderBrush"), BorderThickness = new Thickness(1), Child = lockup };
    }

    private void BuildProgress()
    {
        // State is read fresh on every render. OnUpgradeChanged re-renders this screen as the work
        // moves.
        var state = _upgrade.State;
        var store = App.GetService<StoreService>();
        // The screen counts as finished only when the plan reports finished and the service has
        // stopped running.
        var finished = UpgradePlan.Finished(state) && !_upgrade.IsRunning;
        // The failed count picks the wording. Unfinished work shows the progress title. Finished
        // work with, say, 2 failures shows "almost there" with the many-form body and 2. Finished
        // work with none failed shows "everything in".
        var left = UpgradePlan.Failed(state);

        var heading = new StackPanel { Spacing = 6 };
        heading.Children.Add(Small(Loc.Get("Upgrade_Step2")));
        heading.Children.Add(Title(Loc.Get(!finished ? "Upgrade_ProgressTitle" : left > 0 ? "Upgrade_AlmostThere" : "Upgrade_EverythingIn"), centered: false));
        heading.Children.Add(Body(!finished ? Loc.Get("Upgrade_ProgressBody") : left > 0 ? (left == 1 ? Loc.Get("Upgrade_AlmostThereOne") : Loc.Format("Upgrade_AlmostThereMany", left)) : Loc.Get("Upgrade_EverythingInBody")));
        Card.Children.Add(heading);

        var ready = UpgradePlan.Ready(state);

        // The overall bar and its figures, above the rows it sums up. The figures are announced as
        // they change.
        var overall = new Grid();
        overall.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        overall.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        // With 3 of 5 ready and 1 failed, the failed form is formatted with 3, 5 and 1. With no
        // failures it is formatted with 3 and 5.
        var count = Small(left > 0 ? Loc.Format("Upgrade_OverallFailed", ready, state.Selected.Count, left) : Loc.Format("Upgrade_Overall", ready, state.Selected.Count));
        // The polite live setting lets a screen reader read the new figures after each redraw
        // without interrupting.
        AutomationProperties.SetLiveSetting(count, AutomationLiveSetting.Polite);
        overall.Children.Add(count);
        // The percentage is formatted in the user's culture, and the bar below shows the same
        // value.
        var percent = Small(string.Format(CultureInfo.CurrentCulture, "{0}%", UpgradePlan.Percent(state)));
        Grid.SetColumn(percent, 1);
        overall.Children.Add(percent);

        var bar = new ProgressBar { Minimum = 0, Maximum = 100, Value = UpgradePlan.Percent(state), Margin = new Thickness(0, 6, 0, 0) };
        // The bar is hidden from screen readers because the text figures above already say the
        // same thing.
        AutomationProperties.SetAccessibilityView(bar, AccessibilityView.Raw);
        var report = new StackPanel();
        report.Children.Add(overall);
        report.Children.Add(bar);
        Card.Children.Add(report);

        var list = new StackPanel { Spacing = 6 };
        AutomationProperties.SetName(list, Loc.Get("Upgrade_ToolsList"));

        // Rows follow the order stored in the service's State, not the manifest, so this screen
        // works without _tools.
        foreach (var id in state.Selected)
        {
            // A tool with no stored name is shown by its id.
            var name = state.Names.GetValueOrDefault(id, id);
            // A tool is rebuilt from state for its tile. Brings is empty because it is not used
            // here, and keys are flagged only for the one id written out in full.
            var tool = new UpgradeTool(id, name, store.Find(id), "", id == "com.artistassistant.patreon");
            var step = UpgradePlan.Step(state, id);
            // The service's live activity, with its download fraction from 0 to 1.
            var (activity, fraction) = _upgrade.ActivityOf(id);

            // The line under a name says what is happening to it right now.
            var message = step switch
            {
                UpgradeToolStep.Imported => state.Summaries.GetValueOrDefault(id, "") + (tool.NeedsKeys ? " · " + Loc.Get("Upgrade_PatreonKeysShort") : ""),
                UpgradeToolStep.Failed => Loc.Get("Upgrade_Failed"),
                _ => activity switch
                {
                    UpgradeActivity.Downloading => Loc.Format("Upgrade_Downloading", (int)Math.Round(fraction * 100)),
                    UpgradeActivity.Installing => Loc.Get("Upgrade_Installing"),
                    UpgradeActivity.Importing => Loc.Get("Upgrade_Importing"),
                    _ => Loc.Get("Upgrade_Waiting"),
                },
            };
            // A row counts as working only while it is neither imported nor failed and the service
            // reports some activity for it. Otherwise it is waiting.
            var known = step is not UpgradeToolStep.Imported and not UpgradeToolStep.Failed && activity != UpgradeActivity.None;
            RowState kind = step switch
            {
                UpgradeToolStep.Imported => RowState.Done,
                UpgradeToolStep.Failed => RowState.Failed,
                _ => known ? RowState.Working : RowState.Waiting,
            };

            // A per-row bar appears only while that tool is downloading and has not failed. A
            // retry is offered only on failed rows. The retry's service call raises Changed, which
            // redraws this screen.
            list.Children.Add(ProgressRow(Tile(store, tool, 32), name, message, kind,
                percent: activity == UpgradeActivity.Downloading && step != UpgradeToolStep.Failed ? fraction * 100 : null,
                retry: kind == RowState.Failed ? () => _upgrade.Retry(id) : null));
        }

        // Starting with Windows, once the tools are behind it. Shown only where it was chosen.
        if (state.StartWithWindows.GetValueOrDefault())
        {
            // This row is shown as working only after every tool is finished and while the service
            // is still running. Before that it waits.
            var done = state.StartWithWindowsDone;
            var working = !done && UpgradePlan.ToolsFinished(state) && _upgrade.IsRunning;
            list.Children.Add(ProgressRow(SystemTile("\uE7E8"), Loc.Get("Upgrade_StartWithWindows"), Loc.Get(done ? "Upgrade_SwwDone" : working ? "Upgrade_SwwWorking" : "Upgrade_Waiting"), done ? RowState.Done : working ? RowState.Working : RowState.Waiting));
        }

        if (state.FiveXInstalled)
        {
            // Each removal step maps to a message and a row state. Done and Kept are final. Held
            // waits on the user, and its message changes when the old app is still open. Any other
            // step is working while the service removes, and queued otherwise.
            var (message, kind) = state.Remove5 switch
            {
                UpgradeRemoveStep.Done => (Loc.Get("Upgrade_RemoveDone"), RowState.Done),
                UpgradeRemoveStep.Kept => (Loc.Get("Upgrade_RemoveKept"), RowState.Held),
                UpgradeRemoveStep.Held => (_upgrade.Install.IsRunning ? Loc.Get("Upgrade_RemoveOpen") : Loc.Get("Upgrade_RemoveHeld"), RowState.Held),
                _ => _upgrade.IsRemoving ? (Loc.Get("Upgrade_RemoveWorking"), RowState.Working) : (Loc.Get("Upgrade_RemoveQueued"), RowState.Waiting),
            };
            list.Children.Add(ProgressRow(SystemTile("\uE74D"), Loc.Get("Upgrade_RemoveRow"), message, kind));
        }

        Card.Children.Add(list);

        _primary = ActionButton(Loc.Get("Upgrade_Continue"), accent: true, () => _ = ShowAsync(UpgradeScreen.Done));
        // Continue stays disabled until the work has finished. Progress redraws build a new button
        // with a freshly computed state.
        _primary.IsEnabled = finished;
        Footer(null, _primary);
    }

    // One row in the progress list: the tool, a line of what is happening, a bar while it downloads,
    // and at the end a spinner, the finished mark, or a retry when it failed.
    private Border ProgressRow(FrameworkElement tile, string name, string message, RowState state, double? percent = null, Action? retry = null)
    {
        // The columns are tile, then words filling the width, then an optional trailing mark.
        var row = new Grid { ColumnSpacing = 12 };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        tile.VerticalAlignment = VerticalAlignment.Center;
        row.Children.Add(tile);

        var words = new StackPanel { Spacing = 3, VerticalAlignment = VerticalAlignment.Center };
        words.Children.Add(Bold(name));
        // The message colour follows the row state: danger for failed, success for done, warning
        // for held, tertiary otherwise.
        var line = Small(message, state switch
        {
            RowState.Failed => "AADangerTextBrush",
            RowState.Done => "AATagSuccessTextBrush",
            RowState.Held => "AATagWarningTextBrush",
            _ => "AATextTertiaryBrush",
        });
        // Announced as it changes.
        AutomationProperties.SetLiveSetting(line, AutomationLiveSetting.Polite);
        words.Children.Add(line);
        if (percent != null)
        {
            var bar = new ProgressBar { Minimum = 0, Maximum = 100, Value = percent.Value, Margin = new Thickness(0, 3, 0, 0) };
            AutomationProperties.SetAccessibilityView(bar, AccessibilityView.Raw);
            words.Children.Add(bar);
        }
        Grid.SetColumn(words, 1);
        row.Children.Add(words);

        // Working rows get a spinner, done rows the animated mark, and failed rows a retry only
        // when one was supplied. Waiting and held rows have nothing trailing.
        FrameworkElement? trailing = state switch
        {
            RowState.Working => new ProgressRing { IsActive = true, Width = 16, Height = 16 },
            RowState.Done => DoneMark(),
            RowState.Failed when retry != null => RetryButton(name, retry),
            _ => null,
        };
        if (trailing != null)
        {
            trailing.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(trailing, 2);
            row.Children.Add(trailing);
        }

        // The row is named from both parts, such as the tool's name, a comma, and its message, so
        // one announcement covers the row.
        AutomationProperties.SetName(row, name + ", " + message);
        // A failed row gets the crashed border brush. Every other row uses the card stroke.
        return Row(row, state == RowState.Failed ? "AARowCrashedBorderBrush" : "AAStrokeCardBrush");
    }

    // The finished mark, brought in by scale only; the page stays still.
    private FrameworkElement DoneMark()
    {
        var mark = new Controls.SeverityIcon { Severity = Severity.Success, Size = 18 };
        AutomationProperties.SetName(mark, Loc.Get("Upgrade_DoneLabel"));
        // The scale-in is skipped entirely when the motion service's Slow duration is zero.
        if (_motion.Slow != TimeSpan.Zero)
        {
            mark.Loaded += (_, _) =>
            {
                var visual = ElementCompositionPreview.GetElementVisual(mark);
                // 9 is half of the 18-pixel size, so the mark scales about its centre rather than
                // its corner.
                visual.CenterPoint = new Vector3(9, 9, 0);
                var spring = visual.Compositor.CreateVector3KeyFrameAnimation();
                // The mark starts at 0.4, overshoots to 1.15 at 60 percent of the duration, then
                // settles at 1.
                spring.InsertKeyFrame(0, new Vector3(0.4f, 0.4f, 1));
                spring.InsertKeyFrame(0.6f, new Vector3(1.15f, 1.15f, 1));
                spring.InsertKeyFrame(1, Vector3.One, _motion.Decelerate(visual.Compositor));
                spring.Duration = _motion.Slow;
                visual.StartAnimation("Scale", spring);
            };
        }
        return mark;
    }

    // A compact retry button, named for the tool it retries.
    private Button RetryButton(string name, Action retry)
    {
        // The "retry:" tag with the tool's name lets Render return focus to this button after a
        // progress redraw.
        var button = new Button { Content = Loc.Get("Upgrade_Retry"), Style = (Style)Microsoft.UI.Xaml.Application.Current.Resources["AAButtonStyle"], Height = 28, Tag = "retry:" + name };
        // The accessible name includes the tool, so a list of retry buttons can be told apart.
        AutomationProperties.SetName(button, Loc.Format("Upgrade_RetryName", name));
        button.Click += (_, _) => retry();
        return button;
    }

    /// <summary>
    /// Held is used for removal steps that wait on the user. It colours the message as a warning
    /// and adds no trailing mark.
    /// </summary>
    private enum RowState { Waiting, Working, Done, Failed, Held }

    private void BuildDone()
    {
        var state = _upgrade.State;
        // Any failure switches the heading and body to the "almost done" wording.
        var left = UpgradePlan.Failed(state);

        var heading = new StackPanel { Spacing = 6 };
        heading.Children.Add(Title(Loc.Get(left > 0 ? "Upgrade_AlmostDone" : "Upgrade_DoneTitle"), centered: false));
        heading.Children.Add(Body(Loc.Get(left > 0 ? "Upgrade_AlmostDoneBody" : "Upgrade_DoneBody")));
        Card.Children.Add(heading);

        var list = new StackPanel { Spacing = 6 };
        foreach (var id in state.Selected)
        {
            var name = state.Names.GetValueOrDefault(id, id);
            var step = UpgradePlan.Step(state, id);

            // A failed tool's retry here also returns to the progress screen, where the retried
            // work can be watched.
            if (step == UpgradeToolStep.Failed)
            {
                list.Children.Add(SummaryRow(Severity.Error, name, Loc.Get("Upgrade_DoneFailed"), RetryButton(name, () =>
                {
                    _upgrade.Retry(id);
                    _ = ShowAsync(UpgradeScreen.Progress);
                })));
            }
            else if (id == "com.artistassistant.patreon")
            {
                // The one hard-coded tool gets an Open button. It finishes the upgrade through
                // Finish and then leaves for that tool's store page key.
                var open = ActionButton(Loc.Get("Upgrade_Open"), accent: false, () => Finish(App.GetService<StoreService>().PageKeyOf(id)), tag: "open:" + id);
                open.Height = 28;
                open.MinWidth = 0;
                AutomationProperties.SetName(open, Loc.Format("Upgrade_OpenName", name));
                list.Children.Add(SummaryRow(Severity.Info, name, Loc.Get("Upgrade_DonePatreon"), open));
            }
            else
            {
                // Other imported tools show their stored summary, or the "nothing to bring" text
                // when none was stored.
                list.Children.Add(SummaryRow(Severity.Success, name, state.Summaries.GetValueOrDefault(id, Loc.Get("Upgrade_NothingToBring"))));
            }
        }
        // Start-with-Windows is listed only when it was chosen and has completed. The old
        // version's removal is listed as done or kept depending on its final step.
        if (state.StartWithWindows.GetValueOrDefault() && state.StartWithWindowsDone) list.Children.Add(SummaryRow(Severity.Success, Loc.Get("Upgrade_StartWithWindows"), Loc.Get("Upgrade_DoneSww")));
        if (state.Remove5 == UpgradeRemoveStep.Done && state.FiveXInstalled) list.Children.Add(SummaryRow(Severity.Success, Loc.Get("Upgrade_FiveXName"), Loc.Get("Upgrade_RemoveDone")));
        if (state.Remove5 == UpgradeRemoveStep.Kept) list.Children.Add(SummaryRow(Severity.Warning, Loc.Get("Upgrade_FiveXName"), Loc.Get("Upgrade_RemoveKept")));
        Card.Children.Add(list);

        // Held means the old version stays installed with no decision yet, so the choice to
        // keep or remove it is offered here.
        if (state.Remove5 == UpgradeRemoveStep.Held)
        {
            // The offer to remove the earlier version, which is still installed.
            var offer = new StackPanel { Spacing = 10 };
            // The warning icon sits in an Auto column, and the title and message sit beside it.
            var row = new Grid { ColumnSpacing = 12 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.Children.Add(new Controls.SeverityIcon { Severity = Severity.Warning, Size = 20, VerticalAlignment = VerticalAlignment.Top });
            var words = new StackPanel { Spacing = 2 };
            words.Children.Add(Bold(Loc.Get("Upgrade_StillInstalled_Title")));
            // The message differs when the old app is still running.
            var still = Small(Loc.Get(_upgrade.Install.IsRunning ? "Upgrade_StillOpen_Message" : "Upgrade_StillInstalled_Message"), "AATextSecondaryBrush");
            still.FontSize = 13;
            words.Children.Add(still);
            Grid.SetColumn(words, 1);
            row.Children.Add(words);
            offer.Children.Add(row);

            var actions = new FlowPanel { Spacing = 8, RowSpacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
            // Keep is passed as a method group. Remove starts RemoveNowAsync without awaiting it
            // and is disabled while a removal runs. Because this screen redraws on Changed, the
            // button's state follows the service.
            actions.Children.Add(ActionButton(Loc.Get("Upgrade_KeepIt"), accent: false, _upgrade.Keep, tag: "keep"));
            var remove = ActionButton(Loc.Get("Upgrade_RemoveIt"), accent: false, () => _ = _upgrade.RemoveNowAsync(), tag: "remove");
            remove.IsEnabled = !_upgrade.IsRemoving;
            actions.Children.Add(remove);
            offer.Children.Add(actions);
            Card.Children.Add(new Border { Padding = new Thickness(16, 14, 16, 14), CornerRadius = new CornerRadius(8), Background = B("AAWarningBackgroundBrush"), BorderBrush = B("AAWarningBorderBrush"), BorderThickness = new Thickness(1), Child = offer });
        }

        // The folder row appears only when the service has a folder path for the old version. The
        // button opens that path through the launcher.
        if (_upgrade.FiveXFolderPath is { } folder)
        {
            var folderRow = new Grid { ColumnSpacing = 12 };
            folderRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            folderRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            folderRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            folderRow.Children.Add(new FontIcon { Glyph = "\uE8B7", FontSize = 18, Foreground = B("AATextSecondaryBrush"), VerticalAlignment = VerticalAlignment.Center });
            var folderText = Small(Loc.Format("Upgrade_Folder", Loc.Get("Upgrade_FolderName")), "AATextSecondaryBrush");
            folderText.FontSize = 13;
            folderText.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(folderText, 1);
            folderRow.Children.Add(folderText);
            var openFolder = ActionButton(Loc.Get("Upgrade_OpenFolder"), accent: false, () => _launcher.OpenFolder(folder), tag: "folder");
            openFolder.Height = 28;
            openFolder.MinWidth = 0;
            openFolder.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(openFolder, 2);
            folderRow.Children.Add(openFolder);
            Card.Children.Add(Row(folderRow, padding: new Thickness(14, 12, 14, 12)));
        }

        // Go home calls Finish with no page key, which falls back to "home".
        _primary = ActionButton(Loc.Get("Upgrade_GoHome"), accent: true, () => Finish());
        Footer(null, _primary);
    }

    /// <summary>
    /// The row has three columns: severity icon, name and message, and an optional action at the
    /// right edge.
    /// </summary>
    private static Border SummaryRow(Severity severity, string name, string message, FrameworkElement? action = null)
    {
        var row = new Grid { ColumnSpacing = 12 };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.Children.Add(new Controls.SeverityIcon { Severity = severity, Size = 20, VerticalAlignment = VerticalAlignment.Center });
        var words = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
        words.Children.Add(Bold(name));
        words.Children.Add(Small(message, "AATextSecondaryBrush"));
        Grid.SetColumn(words, 1);
        row.Children.Add(words);
        if (action != null)
        {
            action.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(action, 2);
            row.Children.Add(action);
        }
        return Row(row);
    }

    // ── Finishing ─────────────────────────────────────────────────────

    // Marks the upgrade finished and leaves for the given page, the home page by default.
    private void Finish(string? pageKey = null)
    {
        // The service is marked finished first, and then the window leaves for the given page key.
        _upgrade.Finish();
        Window.FinishUpgrade(pageKey ?? "home");
    }

    // The way back in, for an upgrade that was left before it was done.
    private void BuildResume()
    {
        // The resume screen reads only the service's State, so it can be drawn without the tool
        // list being fetched.
        var state = _upgrade.State;
        var store = App.GetService<StoreService>();

        var intro = new StackPanel { Spacing = 12, HorizontalAlignment = HorizontalAlignment.Center };
        intro.Children.Add(AppIcon());
        intro.Children.Add(Title(Loc.Get("Upgrade_ResumeTitle"), centered: true));
        intro.Children.Add(Body(Loc.Get("Upgrade_ResumeBody"), centered: true, maxWidth: 480));
        Card.Children.Add(intro);

        var list = new StackPanel { Spacing = 6 };
        foreach (var id in state.Selected)
        {
            var name = state.Names.GetValueOrDefault(id, id);
            // Only imported tools read as ready. Every other step, failed included, reads as not
            // yet.
            var ready = UpgradePlan.Step(state, id) == UpgradeToolStep.Imported;

            var row = new Grid { ColumnSpacing = 12 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Keys are flagged false because only the tile is drawn from this tool.
            row.Children.Add(Tile(store, new UpgradeTool(id, name, store.Find(id), "", false), 32));
            var caption = Bold(name);
            caption.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(caption, 1);
            row.Children.Add(caption);
            var status = Small(Loc.Get(ready ? "Upgrade_Ready" : "Upgrade_NotYet"), ready ? "AATagSuccessTextBrush" : "AATextTertiaryBrush");
            status.FontWeight = FontWeights.SemiBold;
            status.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(status, 2);
            row.Children.Add(status);
            list.Children.Add(Row(row));
        }
        Card.Children.Add(list);

        _primary = ActionButton(Loc.Get("Upgrade_Continue"), accent: true, () =>
        {
            // The service resumes first, and then the page animates into the progress screen,
            // which follows the work from there.
            _upgrade.Resume();
            _ = ShowAsync(UpgradeScreen.Progress);
        });
        Footer(null,
            ActionButton(Loc.Get("Upgrade_Later"), accent: false, () =>
            {
                // "Later" tells the service and leaves for home without calling _upgrade.Finish,
                // unlike the Finish path.
                _upgrade.Later();
                Window.FinishUpgrade("home");
            }),
            _primary);
    }
}

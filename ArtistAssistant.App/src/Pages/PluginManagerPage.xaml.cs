/*
 * Drives the plugin manager page, which switches between an installed-plugin list and a store
 * catalog through a tab bar. Most of the store and updates UI is built in code in the constructor
 * and attached to hosts declared in markup. On navigation the page subscribes to plugin-host,
 * layout and store change events, and it unsubscribes when left. Each event resyncs the view model
 * and calls RenderStore, which redraws the tab badge, the updates banner and, in browse view, the
 * catalog pane according to the store's current outcome. Store cards and update rows live in
 * dictionaries keyed by entry id and are reconciled in place rather than rebuilt. The details pane
 * is placed beside the list or over it depending on the breakpoint, and its body is rebuilt from
 * the selected row on every call.
 */
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System.Globalization;
using System.Windows.Input;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace ArtistAssistant.App.Pages;

public sealed partial class PluginManagerPage
{
    /// <summary>
    /// ShowView treats only BrowseView as the store; any other string shows the installed list,
    /// though View and the saved LastView keep the string as given.
    /// </summary>
    public const string InstalledView = "installed";
    public const string BrowseView = "browse";

    /// <summary>
    /// These services are resolved in field initializers, so they are available before the
    /// constructor body runs.
    /// </summary>
    readonly PluginHost _host = App.GetService<PluginHost>();
    readonly LayoutService _layout = App.GetService<LayoutService>();
    readonly IMotion _motion = App.GetService<IMotion>();
    readonly StoreService _store = App.GetService<StoreService>();
    readonly ISettingsService _settings = App.GetService<ISettingsService>();
    /// <summary>
    /// Records whether the overlay details pane was open on the last UpdateDetails, so SlideIn
    /// plays only on a closed-to-open change; only the narrow-layout branch updates it.
    /// </summary>
    bool _detailsWasOpen;
    /// <summary>
    /// Set while ShowView changes the tab selection itself, so OnTabChanged ignores that selection
    /// change instead of calling ShowView again with remember: true.
    /// </summary>
    bool _syncingTabs;
    readonly TextBlock _installedLabel;
    readonly Border _installedBadge;
    readonly TextBlock _installedBadgeText;
    readonly TextBlock _browseLabel;
    readonly InfoBar _storeBar;
    readonly FrameworkElement _skeleton;
    readonly Border _empty;
    readonly ContentPresenter _emptyIcon;
    readonly TextBlock _emptyTitle;
    readonly TextBlock _emptyMessage;
    readonly Button _emptyRetry;
    readonly FlowPanel _gridHeader;
    readonly TextBlock _gridCount;
    readonly TextBlock _gridStamp;
    readonly CardGridPanel _grid;
    readonly FlowPanel _notListed;
    readonly TextBlock _notListedText;
    readonly Border _updatesCard;
    readonly TextBlock _updatesTitle;
    readonly TextBlock _updatesStatus;
    readonly Button _updateAll;
    readonly ProgressBar _batchBar;
    readonly StackPanel _updateRows;
    /// <summary>
    /// The last catalog-hash and update-key signature seen by OnStoreChanged; null at first, so the
    /// first store change always refreshes the rows.
    /// </summary>
    string? _rowsSignature;

    /// <summary>
    /// Starts at -1 so the first non-zero update count differs from it and plays the badge pop.
    /// </summary>
    int _lastBadge = -1;
    /// <summary>
    /// Store cards keyed by catalog entry Id; SyncCards keeps this in step with the children of
    /// _grid.
    /// </summary>
    readonly Dictionary<string, StoreCard> _cards = new();
    /// <summary>
    /// Update rows keyed by entry Id; RenderUpdates keeps this in step with the children of
    /// _updateRows.
    /// </summary>
    readonly Dictionary<string, StoreUpdateRow> _rows = new();

    /// <summary>
    /// Only ShowView changes this, and RenderStore and UpdateDetails read it to decide what to
    /// draw.
    /// </summary>
    public string View { get; private set; } = InstalledView;

    public PluginManagerPage()
    {
        ViewModel = App.GetService<PluginManagerViewModel>();
        InitializeComponent();
        // Only selection and open-state changes rebuild the details; all other view-model property
        // changes are ignored here.
        ViewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(PluginManagerViewModel.Selected) or nameof(PluginManagerViewModel.IsDetailOpen))
                UpdateDetails();
        };
        var r = Application.Current.Resources;

        // The tab labels, with a badge counting the available updates

        _installedLabel = new TextBlock { Text = Loc.Get("Store_TabInstalled"), VerticalAlignment = VerticalAlignment.Center };
        _installedBadgeText = new TextBlock
        {
            FontSize = 11,
            FontWeight = FontWeights.Bold,
            Foreground = (Brush)r["AATextOnAccentBrush"],
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // Height 18 with corner radius 9 rounds the ends fully, and MinWidth 18 keeps a single
        // digit circular while the padding widens it for longer counts; it stays collapsed until
        // UpdateTabBadge finds updates.
        _installedBadge = new Border
        {
            MinWidth = 18,
            Height = 18,
            Padding = new Thickness(5, 0, 5, 0),
            CornerRadius = new CornerRadius(9),
            Background = (Brush)r["AAAccentBrush"],
            VerticalAlignment = VerticalAlignment.Center,
            Child = _installedBadgeText,
            Visibility = Visibility.Collapsed,
        };
        // The badge is hidden from the automation tree because UpdateTabBadge folds the count into
        // the installed tab's accessible name instead.
        AutomationProperties.SetAccessibilityView(_installedBadge, AccessibilityView.Raw);
        var installed = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, VerticalAlignment = VerticalAlignment.Center };
        installed.Children.Add(_installedLabel);
        installed.Children.Add(_installedBadge);
        InstalledTab.Child = installed;
        _browseLabel = new TextBlock { Text = Loc.Get("Store_TabBrowse"), VerticalAlignment = VerticalAlignment.Center };
        BrowseTab.Child = _browseLabel;
        // The browse tab gets a fixed accessible name here, while the installed tab's name is set
        // in UpdateTabBadge because it carries the update count.
        AutomationProperties.SetName(BrowseTab, Loc.Get("Store_TabBrowse"));
        AutomationProperties.SetName(Tabs, Loc.Get("Store_TabsName"));
        AutomationProperties.SetName(RefreshButton, Loc.Get("Store_Refresh"));
        ToolTipService.SetToolTip(RefreshButton, Loc.Get("Store_Refresh"));
        PickOfficialText.Text = Loc.Get("Store_PickOfficial");
        PickOfficialButton.Content = Loc.Get("Store_BrowsePlugins");

        // The notices: the amber offline/error bar

        _storeBar = new InfoBar
        {
            Severity = InfoBarSeverity.Warning,
            IsOpen = true,
            IsClosable = false,
            BorderBrush = (Brush)r["AAWarningBorderBrush"],
            BorderThickness = new Thickness(1),
            CornerRadius = (CornerRadius)r["AASettingsCardCornerRadius"],
            Visibility = Visibility.Collapsed,
        };
        _storeBar.ActionButton = new Button
        {
            Content = Loc.Get("Store_Retry"),
            Style = (Style)r["AAButtonStyle"],
        };
        // The refresh task is not awaited here; the page redraws from its store Changed handler.
        _storeBar.ActionButton.Click += (_, _) => _store.RefreshAsync(force: true);

        // Announced to assistive technology when it changes

        AutomationProperties.SetLiveSetting(_storeBar, AutomationLiveSetting.Polite);

        // The skeleton shown while the catalog loads

        _skeleton = BuildSkeleton();

        // The empty state

        _emptyIcon = new ContentPresenter { HorizontalAlignment = HorizontalAlignment.Center };
        _emptyTitle = new TextBlock
        {
            FontSize = 20,
            FontWeight = FontWeights.SemiBold,
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
        };
        _emptyMessage = new TextBlock
        {
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 21,
            MaxWidth = 440,
            Foreground = (Brush)r["AATextSecondaryBrush"],
        };
        // ShowEmpty shows or hides this button per outcome: it stays for Offline and NotResponding
        // and is hidden for Empty and NoStoreForVersion.
        _emptyRetry = new Button
        {
            Content = Loc.Get("Store_TryAgain"),
            Style = (Style)r["AAAccentButtonStyle"],
        };
        _emptyRetry.Click += (_, _) => _store.RefreshAsync(force: true);
        // Always present in the empty state and bound to the view model's install command, so the
        // user can install a file even while the store cannot be reached.
        var installFromFile = new Button
        {
            Content = Loc.Get("Store_InstallFromFile"),
            Style = (Style)r["AAButtonStyle"],
        };
        installFromFile.Command = ViewModel.InstallFromFileCommand;
        var actions = new FlowPanel
        {
            Spacing = 8,
            RowSpacing = 8,
            RowAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 6, 0, 0),
        };
        actions.Children.Add(_emptyRetry);
        actions.Children.Add(installFromFile);
        var emptyBody = new StackPanel
        {
            Spacing = 10,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        emptyBody.Children.Add(_emptyIcon);
        emptyBody.Children.Add(_emptyTitle);
        emptyBody.Children.Add(_emptyMessage);
        emptyBody.Children.Add(actions);
        // Stays collapsed until RenderBrowse calls ShowEmpty, and is collapsed again by the
        // default branch of its outcome switch.
        _empty = new Border
        {
            Style = (Style)r["AAEmptyStateCardStyle"],
            Child = emptyBody,
            Visibility = Visibility.Collapsed,
        };

        // The grid: the count line with the time of the last check

        _gridCount = new TextBlock { FontWeight = FontWeights.SemiBold };
        _gridStamp = new TextBlock
        {
            FontSize = 12,
            Foreground = (Brush)r["AATextTertiaryBrush"],
            VerticalAlignment = VerticalAlignment.Bottom,
        };
        // The header and the grid share one visibility decision, showGrid in RenderBrowse.
        _gridHeader = new FlowPanel { Spacing = 12, RowSpacing = 4, Visibility = Visibility.Collapsed };
        _gridHeader.Children.Add(_gridCount);
        _gridHeader.Children.Add(_gridStamp);
        // Its children stay in catalog order through SyncCards and are the same card objects held
        // in _cards.
        _grid = new CardGridPanel { Visibility = Visibility.Collapsed };

        // The notice under the grid for installed plugins the store does not list

        _notListedText = new TextBlock
        {
            FontSize = 13,
            Foreground = (Brush)r["AATextTertiaryBrush"],
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
        };
        var viewInstalled = new HyperlinkButton { Content = Loc.Get("Store_ViewInInstalled"), Padding = new Thickness(0), FontSize = 13, FontWeight = FontWeights.SemiBold };
        // Switches to the installed list and remembers it, so the next visit to the page opens
        // there.
        viewInstalled.Click += (_, _) => ShowView(InstalledView, remember: true);
        _notListed = new FlowPanel { Spacing = 12, RowSpacing = 6, Margin = new Thickness(0, 12, 0, 0), Visibility = Visibility.Collapsed };
        _notListed.Children.Add(_notListedText);
        _notListed.Children.Add(viewInstalled);

        // Assemble the view into the browse body

        BrowseBody.Children.Add(_storeBar);
        // The children stack top to bottom as bar, skeleton, empty state, header, grid and notice;
        // RenderBrowse only toggles their visibility and never rebuilds this list.
        BrowseBody.Children.Add(_skeleton);
        BrowseBody.Children.Add(_empty);
        BrowseBody.Children.Add(_gridHeader);
        BrowseBody.Children.Add(_grid);
        BrowseBody.Children.Add(_notListed);

        // The updates banner above the installed list

        _updatesTitle = new TextBlock { FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center };
        _updatesStatus = new TextBlock
        {
            FontSize = 12,
            Foreground = (Brush)r["AATextTertiaryBrush"],
            VerticalAlignment = VerticalAlignment.Center,
        };
        // Live text, so progress such as the done-of-total count is announced as it changes during
        // an update-all run.
        AutomationProperties.SetLiveSetting(_updatesStatus, AutomationLiveSetting.Polite);
        _updateAll = new Button
        {
            Content = Loc.Get("Store_UpdateAll"),
            Style = (Style)r["AAAccentButtonStyle"],
            VerticalAlignment = VerticalAlignment.Center,
        };
        // The update-all task is discarded; RenderUpdates disables the button while a batch is
        // running.
        _updateAll.Click += (_, _) => _ = _store.UpdateAllAsync();
        var updatesHeader = new FlowPanel { Spacing = 12, RowSpacing = 4, VerticalAlignment = VerticalAlignment.Center };
        updatesHeader.Children.Add(_updatesTitle);
        updatesHeader.Children.Add(_updatesStatus);
        // The title and status take the star column and the button takes the auto column at the
        // right.
        var headRow = new Grid
        {
            ColumnSpacing = 12,
            Padding = new Thickness(16, 12, 12, 12),
        };
        headRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        headRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        headRow.Children.Add(updatesHeader);
        Grid.SetColumn(_updateAll, 1);
        headRow.Children.Add(_updateAll);

        // The progress of an update-all run

        _batchBar = new ProgressBar { Minimum = 0, Maximum = 100, Margin = new Thickness(16, -4, 16, 10), Visibility = Visibility.Collapsed };
        // Hidden from automation because _updatesStatus already announces the same progress as
        // text.
        AutomationProperties.SetAccessibilityView(_batchBar, AccessibilityView.Raw);
        _updateRows = new StackPanel();
        var updatesContent = new StackPanel();
        updatesContent.Children.Add(headRow);
        updatesContent.Children.Add(_batchBar);
        updatesContent.Children.Add(_updateRows);
        _updatesCard = new Border
        {
            Background = (Brush)r["AADetailPaneFillBrush"],
            BorderBrush = (Brush)r["AAInfoBorderBrush"],
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Child = updatesContent,
            Margin = new Thickness(0, 0, 0, 2),
        };
        AutomationProperties.SetName(_updatesCard, Loc.Get("Store_UpdatesRegion"));
        AutomationProperties.SetLandmarkType(_updatesCard, AutomationLandmarkType.Custom);
        UpdatesHost.Children.Add(_updatesCard);
        // Starts collapsed; RenderUpdates shows it once there is an update, a row with a running
        // operation, or a batch in progress.
        UpdatesHost.Visibility = Visibility.Collapsed;
    }

    public PluginManagerViewModel ViewModel { get; }

    /// <summary>
    /// The members below expose the page's elements and what they show; each nullable one returns
    /// null while its element is collapsed, so a caller reads only what is on screen.
    /// </summary>
    public FrameworkElement DetailsPane => Details;

    /// <summary>
    /// True when UpdateDetails placed the pane in column 1, which it does at the Expanded
    /// breakpoint or wider.
    /// </summary>
    public bool DetailsBesideList => Grid.GetColumn(Details) == 1;

    public IReadOnlyDictionary<string, StoreCard> Cards => _cards;

    public IReadOnlyDictionary<string, StoreUpdateRow> UpdateRows => _rows;

    public CardGridPanel StoreGrid => _grid;

    public bool UpdatesShown => UpdatesHost.Visibility == Visibility.Visible;

    public string UpdatesTitle => _updatesTitle.Text;

    public Button UpdateAllButton => _updateAll;

    /// <summary>
    /// With three updates this returns the badge text for 3; with none the badge is collapsed and
    /// this returns null.
    /// </summary>
    public string? InstalledBadge => _installedBadge.Visibility == Visibility.Visible ? _installedBadgeText.Text : null;

    public string InstalledTabName => AutomationProperties.GetName(InstalledTab);

    public bool SkeletonShown => _skeleton.Visibility == Visibility.Visible;

    public (string Title, string Message)? StoreBar => _storeBar.Visibility == Visibility.Visible
        ? (_storeBar.Title, _storeBar.Message)
        : null;

    public (string Title, string Message, bool Retry)? EmptyState => _empty.Visibility == Visibility.Visible
        ? (_emptyTitle.Text, _emptyMessage.Text, _emptyRetry.Visibility == Visibility.Visible)
        : null;

    /// <summary>
    /// Joins the two header texts with " | " into a single string, or returns null when the grid is
    /// hidden.
    /// </summary>
    public string? GridStamp => _gridHeader.Visibility == Visibility.Visible
        ? _gridCount.Text + " | " + _gridStamp.Text
        : null;

    public string? NotListedText => _notListed.Visibility == Visibility.Visible ? _notListedText.Text : null;

    public bool PickOfficialShown => PickOfficial.Visibility == Visibility.Visible;

    public Button Refresh => RefreshButton;

    /// <summary>
    /// The four subscriptions here are removed one for one in OnNavigatedFrom.
    /// </summary>
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        _host.Changed += OnHostChanged;
        _layout.Changed += OnLayoutChanged;
        _store.Changed += OnStoreChanged;
        _store.ViewRequested += OnViewRequested;
        ViewModel.Sync();
        ApplyLayout();

        // Opens to the installed list or to the store: something installed opens where the user manages
        // plugins, while a first run, with nothing installed, opens where it can show plugins

        var opening = _host.Plugins.All(p => p.IsRemoved) || _settings.Current.Store.LastView == BrowseView
            ? BrowseView
            : InstalledView;
        // remember: false keeps this automatic choice from overwriting the saved LastView, and
        // animate: false skips the fade on first display; with no plugins at all, All returns true
        // and the store opens.
        ShowView(opening, remember: false, animate: false);
        UpdateDetails();
    }

    /// <summary>
    /// Detaches every handler attached in OnNavigatedTo, so a page that has been navigated away
    /// from no longer redraws on events.
    /// </summary>
    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        _host.Changed -= OnHostChanged;
        _layout.Changed -= OnLayoutChanged;
        _store.Changed -= OnStoreChanged;
        _store.ViewRequested -= OnViewRequested;
    }

    /// <summary>
    /// A change in the plugin set resyncs the rows, rebuilds the details and redraws the store,
    /// which also updates the not-listed notice and the official-store hint.
    /// </summary>
    void OnHostChanged(object? sender, EventArgs e)
    {
        ViewModel.Sync();
        UpdateDetails();
        RenderStore();
    }

    void OnStoreChanged(object? sender, EventArgs e)
    {
        // Store events may arrive on another thread; the handler re-posts itself to the UI
        // dispatcher and returns, so the body below always runs with UI access.
        if (!DispatcherQueue.HasThreadAccess)
        {
            _ = DispatcherQueue.TryEnqueue(() => OnStoreChanged(sender, e));
            return;
        }

        // The rows refresh only when the catalog or the set of updates changed

        var signature = $"{_store.Current?.Catalog?.GetHashCode()}|{string.Join(",", StoreStatus.UpdateKeys(_store.Updates))}";
        // For example, the same catalog and the same update keys give the same signature and skip
        // the row refresh, while one new update key changes it; with no catalog the first part is
        // empty.
        if (signature != _rowsSignature)
        {
            _rowsSignature = signature;
            foreach (var row in ViewModel.Rows)
                row.Refresh();
            UpdateDetails();
        }
        // Runs even when the signature is unchanged, because outcome, progress and operations can
        // change without changing the catalog or update set.
        RenderStore();
    }

    /// <summary>
    /// The store can ask for a view switch, which is remembered like a user choice.
    /// </summary>
    void OnViewRequested(object? sender, string view) => ShowView(view, remember: true);

    void OnLayoutChanged(object? sender, Breakpoint e)
    {
        // At Expanded or wider the details sit beside the list, so the overlay flag is cleared and
        // a later narrowing does not reopen the overlay by itself.
        if (e >= Breakpoint.Expanded)
            ViewModel.IsDetailOpen = false;
        ViewModel.Sync();
        ApplyLayout();
        UpdateDetails();
        RenderStore();
    }

    void ApplyLayout()
    {
        var pad = PageLayout.HorizontalPadding(_layout.Current);
        TabsLine.Margin = new Thickness(pad, 12, pad, 0);

        // Narrower cards and a tighter empty state at the narrow breakpoint

        _grid.MinItemWidth = _layout.Current == Breakpoint.Compact ? 240 : 280;
        _empty.Margin = new Thickness(0, _layout.Current == Breakpoint.Compact ? 16 : 32, 0, 0);
        _empty.Padding = _layout.Current == Breakpoint.Compact
            ? new Thickness(20, 24, 20, 24)
            : new Thickness(20, 40, 20, 40);
    }

    void OnRowClick(object sender, RoutedEventArgs e)
    {
        // Each row button carries its view model in Tag; a sender without one is ignored.
        if ((sender as FrameworkElement)?.Tag is PluginRowViewModel row)
            ViewModel.Select(row);
    }

    void OnRefreshClick(object sender, RoutedEventArgs e) => _store.RefreshAsync(force: true);
    void OnBrowseClick(object sender, RoutedEventArgs e) => ShowView(BrowseView, remember: true);

    void OnTabChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        if (_syncingTabs)
            return;
        // Any selection other than the browse tab counts as the installed view.
        ShowView(Tabs.SelectedItem == BrowseTab ? BrowseView : InstalledView, remember: true);
    }

    /// <summary>Shows one pane: the installed list or the store. Remembers the last, so the next open opens there.</summary>
    public void ShowView(string view, bool remember, bool animate = true)
    {
        var browse = view == BrowseView;
        // Computed before View is overwritten, so the fade below plays only when the pane actually
        // switches.
        var changed = View != view;
        View = view;
        // Settings are written only when the stored value differs, so repeated switches to the
        // same view cause no update.
        if (remember && _settings.Current.Store.LastView != view)
            _settings.Update(s => s.Store.LastView = view);

        // The flag brackets the programmatic selection so OnTabChanged returns early for it.
        _syncingTabs = true;
        Tabs.SelectedItem = browse ? BrowseTab : InstalledTab;
        _syncingTabs = false;

        // The caption weights: the active tab bold, the other muted

        _installedLabel.FontWeight = browse ? FontWeights.Normal : FontWeights.SemiBold;
        _browseLabel.FontWeight = browse ? FontWeights.SemiBold : FontWeights.Normal;
        var r = Application.Current.Resources;
        _installedLabel.Foreground = (Brush)r[browse ? "AATextSecondaryBrush" : "AATextPrimaryBrush"];
        _browseLabel.Foreground = (Brush)r[browse ? "AATextPrimaryBrush" : "AATextSecondaryBrush"];
        // The refresh button appears only in the store view.
        RefreshButton.Visibility = browse ? Visibility.Visible : Visibility.Collapsed;
        BrowseScroller.Visibility = browse ? Visibility.Visible : Visibility.Collapsed;
        ListScroller.Visibility = browse ? Visibility.Collapsed : Visibility.Visible;
        if (browse)
        {
            // Entering the store closes any overlay details, so UpdateDetails below keeps the pane
            // hidden.
            ViewModel.IsDetailOpen = false;

            // A refresh without forcing

            _store.RefreshAsync(force: false);
        }
        UpdateDetails();
        RenderStore();
        // Both conditions are needed: the first display passes animate: false, and reselecting the
        // current view leaves changed false.
        if (animate && changed)
            FadeIn(browse ? BrowseScroller : ListScroller);
    }

    void FadeIn(UIElement element)
    {
        // A zero Fast duration means motion is off, so the element is shown without any opacity
        // animation.
        if (_motion.Fast == TimeSpan.Zero)
            return;
        var visual = ElementCompositionPreview.GetElementVisual(element);
        var compositor = visual.Compositor;
        // Opacity runs linearly from 0 to 1 over the Fast duration on the element's composition
        // visual.
        var animation = compositor.CreateScalarKeyFrameAnimation();
        animation.InsertKeyFrame(0, 0);
        animation.InsertKeyFrame(1, 1, compositor.CreateLinearEasingFunction());
        animation.Duration = _motion.Fast;
        visual.StartAnimation("Opacity", animation);
    }

    /// <summary>The tab count: shown when something can be updated, and pops when it changes.</summary>
    void UpdateTabBadge()
    {
        var count = _store.Updates.Count;
        _installedBadge.Visibility = count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // The text is set even when the count is 0, while the badge stays collapsed.
        _installedBadgeText.Text = count.ToString(CultureInfo.CurrentCulture);
        // The count is folded into the tab's accessible name because the badge itself is hidden
        // from automation.
        AutomationProperties.SetName(InstalledTab, count > 0
            ? $"{Loc.Get("Store_TabInstalled")}, {MainWindow.UpdatesText(count)}"
            : Loc.Get("Store_TabInstalled"));
        // The pop plays only when a non-zero count differs from the last one and slow motion is
        // on; for example, 2 to 3 pops, 3 to 3 does not, and 3 to 0 just hides the badge.
        if (count > 0 && count != _lastBadge && _motion.Slow != TimeSpan.Zero)
        {
            var visual = ElementCompositionPreview.GetElementVisual(_installedBadge);
            var compositor = visual.Compositor;
            // 9,9 is the centre of the 18-pixel badge at its minimum width, so the scale grows
            // from the middle.
            visual.CenterPoint = new(9, 9, 0);
            var animation = compositor.CreateVector3KeyFrameAnimation();
            // The scale starts at 0.4, overshoots to 1.15 at 60 percent of the time, then settles
            // at 1 with deceleration.
            animation.InsertKeyFrame(0, new(0.4f, 0.4f, 1));
            animation.InsertKeyFrame(0.6f, new(1.15f, 1.15f, 1));
            animation.InsertKeyFrame(1, System.Numerics.Vector3.One, _motion.Decelerate(compositor));
            animation.Duration = _motion.Slow;
            visual.StartAnimation("Scale", animation);
        }
        // Recorded even when the count is 0 or motion is off, so a change from 3 to 0 and back to
        // 3 pops again.
        _lastBadge = count;
    }

    /// <summary>The whole store area: the updates banner, the hint to the official store, and the store pane when it shows.</summary>
    void RenderStore()
    {
        // The badge and the banner belong to the installed side and are always redrawn; the
        // catalog pane is drawn only while browsing.
        UpdateTabBadge();
        RenderUpdates();
        // The hint toward the official store shows only when the view model reports no plugins.
        PickOfficial.Visibility = ViewModel.HasPlugins ? Visibility.Collapsed : Visibility.Visible;
        if (View == BrowseView)
            RenderBrowse();
    }

    void RenderBrowse()
    {
        var result = _store.Current;
        var catalog = result?.Catalog;
        var outcome = result?.Outcome;

        // While there is no result yet only the skeleton shows: outcome and catalog are null, both
        // switches take their default branches, and showGrid is false.
        _skeleton.Visibility = result is null ? Visibility.Visible : Visibility.Collapsed;
        // Empty text when there is no fetch time.
        var stamp = DateTimeText(result?.FetchedAt);

        // The cached catalog still shows, under a notice with the time of the last check

        switch (outcome)
        {
            case CatalogOutcome.CachedOffline:
                ShowBar(Loc.Get("Store_Offline_Title"), Loc.Format("Store_Offline_Message", stamp));
                break;
            case CatalogOutcome.CachedNotResponding:
                ShowBar(Loc.Get("Store_NotResponding_Title"), Loc.Format("Store_NotRespondingCached_Message", stamp));
                break;
            default: _storeBar.Visibility = Visibility.Collapsed; break;
        }

        // Nothing to show: the empty state replaces the grid

        switch (outcome)
        {
            // These outcomes have no catalog to show, so the empty state stands in for the grid.
            case CatalogOutcome.Offline:
                ShowEmpty(Severity.Warning, Loc.Get("Store_CantReach_Title"), Loc.Get("Store_CantReach_Message"), retry: true);
                break;
            case CatalogOutcome.NotResponding:
                // The message names the catalog URL's host when it has one, and otherwise uses a
                // generic store name.
                ShowEmpty(Severity.Warning, Loc.Get("Store_NotResponding_Title"),
                    Loc.Format("Store_NotResponding_Message", _store.Client.CatalogUrl?.Host is { Length: > 0 } host ? host : Loc.Get("Store_TheStore")),
                    retry: true);
                break;
            case CatalogOutcome.Empty:
                ShowEmpty(Severity.Info, Loc.Get("Store_Empty_Title"), Loc.Get("Store_Empty_Message"), retry: false);
                break;
            case CatalogOutcome.NoStoreForVersion:
                ShowEmpty(Severity.Info, Loc.Get("Store_NoStore_Title"),
                    Loc.Format("Store_NoStore_Message", StorePresenter.Short(StoreService.AppVersion)), retry: false);
                break;
            default: _empty.Visibility = Visibility.Collapsed; break;
        }

        // The grid needs a non-empty plugin list and a Fresh or cached outcome; for example, an
        // Empty outcome hides it even if a catalog object exists.
        var showGrid = catalog?.Plugins is { Count: > 0 } && outcome is CatalogOutcome.Fresh or CatalogOutcome.CachedOffline or CatalogOutcome.CachedNotResponding;
        _gridHeader.Visibility = showGrid ? Visibility.Visible : Visibility.Collapsed;
        _grid.Visibility = showGrid ? Visibility.Visible : Visibility.Collapsed;
        if (showGrid)
        {
            // The null-forgiving operator holds here because showGrid already required a non-empty
            // plugin list.
            _gridCount.Text = Loc.Format("Store_OfficialCount", catalog!.Plugins.Count);
            // "Checked just now" appears only for a Fresh result fetched less than a minute ago; a
            // result fetched 30 seconds ago qualifies, one fetched 5 minutes ago or any cached
            // result shows the last-checked stamp.
            _gridStamp.Text = outcome == CatalogOutcome.Fresh && result!.FetchedAt is { } t && DateTimeOffset.Now - t < TimeSpan.FromMinutes(1)
                ? Loc.Get("Store_CheckedJustNow")
                : Loc.Format("Store_LastChecked", stamp);
            SyncCards(catalog.Plugins);
        }

        // What is installed but is not on the official store

        var notListed = showGrid ? _store.NotInStore : Array.Empty<PluginRuntime>();
        // The notice is tied to the grid: with no grid, an empty array keeps it hidden.
        _notListed.Visibility = notListed.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        if (notListed.Count > 0)
        {
            var names = string.Join(", ", notListed.Select(p => p.Name));
            // One plugin uses the singular wording with its name; several use the plural with the
            // count and a comma-separated name list.
            _notListedText.Text = notListed.Count == 1
                ? Loc.Format("Store_NotListedOne", names)
                : Loc.Format("Store_NotListedMany", notListed.Count, names);
        }
    }

    /// <summary>
    /// Converts to local time and formats with a fixed en-US culture whatever the UI culture is, so
    /// 14:05 local on March 3 gives "Mar 3, 14:05"; a null time gives an empty string.
    /// </summary>
    static string DateTimeText(DateTimeOffset? at) => at is { } t
        ? t.ToLocalTime().ToString("MMM d, HH:mm", System.Globalization.CultureInfo.GetCultureInfo("en-US"))
        : "";

    void ShowBar(string title, string message)
    {
        // The visibility is read before the update, so the drop-in plays only when the bar goes
        // from hidden to shown and not on every redraw.
        var hidden = _storeBar.Visibility != Visibility.Visible;
        _storeBar.Title = title;
        _storeBar.Message = message;
        _storeBar.Visibility = Visibility.Visible;
        if (hidden)
            Motion.DropIn(_storeBar, _motion);
    }

    void ShowEmpty(Severity severity, string title, string message, bool retry)
    {
        // A new icon is created on every call with the requested severity.
        _emptyIcon.Content = new SeverityIcon { Severity = severity, Size = 40 };
        _emptyTitle.Text = title;
        _emptyMessage.Text = message;
        _emptyRetry.Visibility = retry ? Visibility.Visible : Visibility.Collapsed;
        _empty.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Updates the cards in place, removes the gone ones and adds only the new ones, so a refresh that
    /// changed nothing creates no element.
    /// </summary>
    void SyncCards(IReadOnlyList<Core.Store.StoreEntry> entries)
    {
        // Cards whose ids are gone from the catalog are removed first; ToList takes a snapshot
        // because the loop changes _cards.
        foreach (var id in _cards.Keys.Where(id => entries.All(e => e.Id != id)).ToList())
        {
            _grid.Children.Remove(_cards[id]);
            _cards.Remove(id);
        }
        for (var i = 0; i < entries.Count; i++)
        {
            if (!_cards.TryGetValue(entries[i].Id, out var card))
            {
                card = new StoreCard(_store, entries[i]);
                _cards[entries[i].Id] = card;
                // New cards go to their catalog index, and Math.Min keeps the insert within the
                // current child count.
                _grid.Children.Insert(Math.Min(i, _grid.Children.Count), card);
            }
            else
            {
                // An existing card is updated in place and moved only if it sits at the wrong
                // index; for example, children [B, A, C] for entries [A, B, C] move A from 1 to 0,
                // after which B and C already match.
                card.Update(entries[i]);
                var at = _grid.Children.IndexOf(card);
                if (at != i)
                {
                    _grid.Children.RemoveAt(at);
                    _grid.Children.Insert(Math.Min(i, _grid.Children.Count), card);
                }
            }
        }
    }

    void RenderUpdates()
    {
        var updates = _store.Updates;

        // Rows with an operation still attached stay in the banner after leaving the update list

        var shown = updates
            .Concat(_rows.Values.Select(r => r.Entry).Where(e => _store.OperationOf(e.Id) is not null && updates.All(u => u.Id != e.Id)))
            .ToList();
        var batch = _store.UpdateAllProgress;
        // When nothing is left, both the children and the dictionary are cleared, so the next time
        // the banner appears it builds fresh rows.
        if (shown.Count == 0 && batch is null)
        {
            UpdatesHost.Visibility = Visibility.Collapsed;
            _updateRows.Children.Clear();
            _rows.Clear();
            return;
        }

        UpdatesHost.Visibility = Visibility.Visible;
        // During a batch the title counts the batch total; otherwise it counts the pending
        // updates.
        _updatesTitle.Text = Loc.Format("Store_UpdatesHeader", batch?.Total ?? updates.Count);
        _updatesStatus.Text = batch is { } b ? Loc.Format("Store_UpdatingProgress", b.Done, b.Total) : "";
        _updatesStatus.Visibility = batch is null ? Visibility.Collapsed : Visibility.Visible;
        _batchBar.Visibility = batch is null ? Visibility.Collapsed : Visibility.Visible;
        // The value is (Done - 1) * 100 / Total, so Done 1 of 4 gives 0 and Done 3 of 4 gives 50.
        if (batch is { } b2)
            _batchBar.Value = (b2.Done - 1) * 100.0 / b2.Total;

        // Offline nothing can be downloaded, so the button is greyed then

        _updateAll.IsEnabled = batch is null && !_store.IsOffline && updates.All(u => _store.OperationOf(u.Id) is null) && updates.Count > 0;
        // The tooltip appears only when offline; null removes it otherwise.
        ToolTipService.SetToolTip(_updateAll, _store.IsOffline ? Loc.Get("Store_NeedsInternet") : null);

        // Rows whose ids are no longer shown are removed; ToList takes a snapshot because the loop
        // changes _rows.
        foreach (var id in _rows.Keys.Where(id => shown.All(e => e.Id != id)).ToList())
        {
            _updateRows.Children.Remove(_rows[id]);
            _rows.Remove(id);
        }

        // The rows stack only at the narrow breakpoint

        var stacked = _layout.Current == Breakpoint.Compact;
        // Unlike SyncCards, existing rows are not moved, and every row, new or old, receives
        // Update with the current stacking flag.
        for (var i = 0; i < shown.Count; i++)
        {
            if (!_rows.TryGetValue(shown[i].Id, out var row))
            {
                row = new StoreUpdateRow(_store, shown[i]);
                _rows[shown[i].Id] = row;
                _updateRows.Children.Insert(Math.Min(i, _updateRows.Children.Count), row);
            }
            row.Update(shown[i], stacked);
        }
    }

    /// <summary>
    /// Builds six placeholder cards in a grid panel with a polite live setting and the Loading
    /// name; the constructor builds it once and RenderBrowse only toggles its visibility.
    /// </summary>
    static FrameworkElement BuildSkeleton()
    {
        // A block that fills the given fraction of the row width

        FrameworkElement Fraction(FrameworkElement block, double width)
        {
            // Splits the row into star columns of width and 1 - width with the block in the first,
            // so 0.55 gives a block over 55 percent of the row.
            var cell = new Grid();
            cell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
            cell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1 - width, GridUnitType.Star) });
            cell.Children.Add(block);
            return cell;
        }

        var r = Application.Current.Resources;
        var page = new CardGridPanel();
        AutomationProperties.SetName(page, Loc.Get("Store_Loading"));
        AutomationProperties.SetLiveSetting(page, AutomationLiveSetting.Polite);
        for (var i = 0; i < 6; i++)
        {
            var head = new Grid { ColumnSpacing = 12 };
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // A 48-pixel square stands in for the plugin tile beside two text lines.
            var tile = SkeletonBlock.Block(48, "AAKeycapFillBrush", 10);
            tile.Width = 48;
            head.Children.Add(tile);
            var lines = new StackPanel { Spacing = 8, VerticalAlignment = VerticalAlignment.Center };
            lines.Children.Add(Fraction(SkeletonBlock.Block(12, "AAKeycapFillBrush", 4), 0.55));
            lines.Children.Add(Fraction(SkeletonBlock.Block(10, "AASkeletonFillBrush", 4), 0.35));
            Grid.SetColumn(lines, 1);
            head.Children.Add(lines);

            var body = new StackPanel { Spacing = 12 };
            body.Children.Add(head);
            body.Children.Add(Fraction(SkeletonBlock.Block(10, "AASkeletonFillBrush", 4), 0.9));
            body.Children.Add(Fraction(SkeletonBlock.Block(10, "AASkeletonFillBrush", 4), 0.7));
            var stats = SkeletonBlock.Block(32, "AAKeycapFillBrush", 4);
            stats.Width = 88;
            stats.HorizontalAlignment = HorizontalAlignment.Right;

            // The star second row pushes the stats block to the card's bottom right, below the
            // body lines.
            var cell = new Grid();
            cell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cell.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            cell.Children.Add(body);
            Grid.SetRow(stats, 1);
            stats.VerticalAlignment = VerticalAlignment.Bottom;
            cell.Children.Add(stats);

            page.Children.Add(new Border
            {
                Padding = new Thickness(16),
                MinHeight = 176,
                CornerRadius = new CornerRadius(8),
                BorderThickness = new Thickness(1),
                Background = (Brush)r["AACardFillBrush"],
                BorderBrush = (Brush)r["AAStrokeCardBrush"],
                Child = cell,
            });
        }
        return page;
    }

    // Places the details beside the list when wide, over it otherwise

    void UpdateDetails()
    {
        // Expanded or wider puts the pane beside the list; narrower layouts lay it over the list
        // across both columns.
        var beside = _layout.Current >= Breakpoint.Expanded;
        var row = ViewModel.Selected;
        var r = Application.Current.Resources;
        var browse = View == BrowseView;
        if (beside)
        {
            Grid.SetColumn(Details, 1);
            Grid.SetColumnSpan(Details, 1);
            Details.Width = (double)r["AADetailPaneWidth"];
            Details.Background = (Brush)r["AADetailPaneFillBrush"];
            Details.BorderThickness = new Thickness(1, 0, 0, 0);
            DetailsHeader.Visibility = Visibility.Collapsed;
            // Beside the list the pane shows whenever a row is selected outside the store view;
            // IsDetailOpen is not consulted here.
            Details.Visibility = row is null || browse ? Visibility.Collapsed : Visibility.Visible;
        }
        else
        {
            Grid.SetColumn(Details, 0);
            Grid.SetColumnSpan(Details, 2);
            // NaN clears the fixed width so the overlay stretches across both columns.
            Details.Width = double.NaN;
            Details.Background = (Brush)r["AALayerFillBrush"];
            Details.BorderThickness = new Thickness(0);
            DetailsHeader.Visibility = Visibility.Visible;
            // The overlay needs the explicit open flag as well as a selection and the installed
            // view.
            var richOpen = ViewModel.IsDetailOpen && row is not null && !browse;
            Details.Visibility = richOpen ? Visibility.Visible : Visibility.Collapsed;
            // Sliding only on a closed-to-open change keeps each redraw of an open pane from
            // replaying the animation.
            if (richOpen && !_detailsWasOpen)
                SlideIn(Details);
            _detailsWasOpen = richOpen;
        }
        // The body is rebuilt on every call, even when the pane is hidden, so it always matches
        // the current selection.
        BuildDetailsBody(row);
    }

    void SlideIn(UIElement element)
    {
        if (_motion.Slow == TimeSpan.Zero)
            return;
        // Translation must be enabled on the element before its Translation property can be
        // animated.
        ElementCompositionPreview.SetIsTranslationEnabled(element, true);
        var visual = ElementCompositionPreview.GetElementVisual(element);
        var compositor = visual.Compositor;
        var animation = compositor.CreateVector3KeyFrameAnimation();
        // The pane starts offset to the right by the page width or 360, whichever is larger, and
        // decelerates to its resting place.
        animation.InsertKeyFrame(0, new(MathF.Max((float)ActualWidth, 360), 0, 0));
        animation.InsertKeyFrame(1, System.Numerics.Vector3.Zero, _motion.Decelerate(compositor));
        animation.Duration = _motion.Slow;
        visual.StartAnimation("Translation", animation);
    }

    void BuildDetailsBody(PluginRowViewModel? row)
    {
        // Clearing first means a null selection leaves an empty body.
        DetailsBody.Children.Clear();
        if (row is null)
            return;
        var r = Application.Current.Resources;
        var plugin = row.Runtime;

        var header = new Grid { ColumnSpacing = 14 };
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        header.Children.Add(PluginTile.Create(plugin.IsSigned, 56, iconPath: plugin.Installed.IconPath));
        var titles = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
        titles.Children.Add(new TextBlock { Text = row.Name, FontSize = 20, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        titles.Children.Add(new TextBlock { Text = row.VersionAuthor, FontSize = 12, Foreground = (Brush)r["AATextMutedBrush"], TextWrapping = TextWrapping.Wrap });
        Grid.SetColumn(titles, 1);
        header.Children.Add(titles);
        DetailsBody.Children.Add(header);

        // The signature state, painted as the row provides it

        DetailsBody.Children.Add(new Border
        {
            Background = row.SignatureFill,
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(10, 6, 10, 6),
            HorizontalAlignment = HorizontalAlignment.Left,
            Child = new TextBlock
            {
                Text = row.SignatureText,
                Foreground = row.SignatureForeground,
                FontSize = 12,
                FontWeight = FontWeights.SemiBold,
                TextWrapping = TextWrapping.Wrap,
            },
        });

        // The provenance note, when the row has one

        if (row.SourceNote is { } source)
        {
            DetailsBody.Children.Add(new Border
            {
                Background = (Brush)r["AACardFillBrush"],
                BorderBrush = (Brush)r["AAStrokeCardBrush"],
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(12, 10, 12, 10),
                Child = new TextBlock
                {
                    Text = source,
                    FontSize = 13,
                    LineHeight = 19,
                    TextWrapping = TextWrapping.Wrap,
                    Foreground = (Brush)r["AATextSecondaryBrush"],
                },
            });
        }

        // An install from the store also offers a way back to its store page

        var storeKnown = row.Source is InstalledSource.Store;
        // A store install gets a 2 by 2 grid (Settings and Reload, then View in store and
        // Uninstall); any other source puts Settings, Reload and Uninstall in one row of three.
        var columns = storeKnown ? 2 : 3;
        var actions = new Grid { ColumnSpacing = 8, RowSpacing = 8 };
        for (var i = 0; i < columns; i++)
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        actions.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        if (storeKnown)
            actions.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        actions.Children.Add(Action(Loc.Get("PluginManager_Settings"), "AAButtonStyle", ViewModel.OpenSettingsCommand, 0, 0));
        actions.Children.Add(Action(Loc.Get("PluginManager_Reload"), "AAButtonStyle", ViewModel.ReloadCommand, 1, 0));
        if (storeKnown)
            actions.Children.Add(Action(Loc.Get("Store_ViewInStore"), "AAButtonStyle", ViewModel.ViewInStoreCommand, 0, 1));

        // The destructive one is painted red, the rest stay plain

        var remove = Action(Loc.Get("PluginManager_Uninstall"), "AAButtonStyle", ViewModel.UninstallCommand, storeKnown ? 1 : 2, storeKnown ? 1 : 0);
        // The pointer-over and pressed foreground resources are overridden too, so the red text
        // stays when the button is hovered or pressed.
        remove.Foreground = (Brush)r["AADangerTextBrush"];
        remove.Resources["ButtonForegroundPointerOver"] = r["AADangerTextBrush"];
        remove.Resources["ButtonForegroundPressed"] = r["AADangerTextBrush"];
        actions.Children.Add(remove);
        DetailsBody.Children.Add(actions);

        var permissions = new StackPanel { Spacing = 8 };
        permissions.Children.Add(Caption(Loc.Get("PluginManager_Permissions")));
        // One line per permission; with none, only the caption shows.
        foreach (var permission in row.Permissions)
            permissions.Children.Add(new TextBlock { Text = permission, FontSize = 13, TextWrapping = TextWrapping.Wrap });
        DetailsBody.Children.Add(permissions);

        // The directory this copy was loaded from, selectable

        var location = new StackPanel { Spacing = 6 };
        location.Children.Add(Caption(Loc.Get("PluginManager_Location")));
        location.Children.Add(new Border
        {
            Background = (Brush)r["AACodeFillBrush"],
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(10, 8, 10, 8),
            Child = new TextBlock
            {
                Text = row.Location,
                FontFamily = (FontFamily)r["AAMonoFontFamily"],
                FontSize = 12,
                Foreground = (Brush)r["AATextSecondaryBrush"],
                TextWrapping = TextWrapping.Wrap,
                IsTextSelectionEnabled = true,
            },
        });
        DetailsBody.Children.Add(location);
    }

    /// <summary>
    /// Builds a stretched button bound to the command and places it in the given grid cell.
    /// </summary>
    static Button Action(string label, string style, ICommand command, int column, int row)
    {
        var button = new Button { Content = label, Style = (Style)Application.Current.Resources[style], Command = command, HorizontalAlignment = HorizontalAlignment.Stretch };
        Grid.SetColumn(button, column);
        Grid.SetRow(button, row);
        return button;
    }

    /// <summary>
    /// The muted caption used over the permissions and location sections.
    /// </summary>
    static TextBlock Caption(string text) => new()
    {
        Text = text,
        FontSize = 12,
        FontWeight = FontWeights.SemiBold,
        Foreground = (Brush)Application.Current.Resources["AATextMutedBrush"],
    };

    void OnDropZoneDragOver(object sender, DragEventArgs e)
    {
        // Drags carrying no storage items return without setting an accepted operation, so they
        // cannot be dropped here.
        if (!e.DataView.Contains(StandardDataFormats.StorageItems))
            return;
        e.AcceptedOperation = DataPackageOperation.Copy;
        e.DragUIOverride.IsCaptionVisible = false;
        SetDropHover(true);
    }

    void OnDropZoneDragLeave(object sender, DragEventArgs e) => SetDropHover(false);

    /// <summary>
    /// The hover look is cleared before the format check, so it ends even for a drop that is
    /// ignored.
    /// </summary>
    async void OnDropZoneDrop(object sender, DragEventArgs e)
    {
        SetDropHover(false);
        if (!e.DataView.Contains(StandardDataFormats.StorageItems))
            return;
        var items = await e.DataView.GetStorageItemsAsync();
        // Prefers the first .aaplugin file, matched case-insensitively, and otherwise takes the
        // first file; for example, notes.txt and Brush.AAPLUGIN give Brush.AAPLUGIN, while
        // notes.txt alone is passed on as it is.
        var file = items.OfType<StorageFile>().FirstOrDefault(f => f.FileType.Equals(".aaplugin", StringComparison.OrdinalIgnoreCase))
            ?? items.OfType<StorageFile>().FirstOrDefault();
        // A drop of folders only yields no file and installs nothing.
        if (file is not null)
            await ViewModel.InstallFile(file.Path);
    }

    void SetDropHover(bool hover)
    {
        DropHighlight.Visibility = hover ? Visibility.Visible : Visibility.Collapsed;
        // While hovering the title shows the drop prompt; otherwise it goes back to the view
        // model's title.
        DropTitle.Text = hover ? Loc.Get("PluginManager_DropActive") : ViewModel.DropTitle;

        // Lifts the zone under the cursor slightly, without animating the layout

        var visual = ElementCompositionPreview.GetElementVisual(DropZone);
        // The pivot is the zone's current centre, so the slight scale grows evenly in every
        // direction.
        visual.CenterPoint = new((float)DropZone.ActualWidth / 2, (float)DropZone.ActualHeight / 2, 0);
        var scale = hover ? new System.Numerics.Vector3(1.010f, 1.010f, 1) : System.Numerics.Vector3.One;
        // With motion off the scale is set at once without animating.
        if (_motion.Fast == TimeSpan.Zero)
        {
            visual.Scale = scale;
            return;
        }
        // A single keyframe animates from whatever scale the visual has, so leaving in the middle
        // of a grow eases straight back to 1.
        var animation = visual.Compositor.CreateVector3KeyFrameAnimation();
        animation.InsertKeyFrame(1, scale);
        animation.Duration = _motion.Fast;
        visual.StartAnimation("Scale", animation);
    }
}

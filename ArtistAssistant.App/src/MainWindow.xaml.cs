/*
 * Hosts the application shell: a custom title bar, a sidebar whose plugin entries are rebuilt from
 * the plugin host, a notification center, banners and per-page info bars, a command palette, a
 * delayed splash, and the first-run and upgrade screens. The constructor wires services and events
 * and then runs RegisterShortcuts, InitFeedback and InitPlugins in that order. StartAsync drives
 * startup from the splash through plugin loading to the shell or a first-run screen, and then
 * drains any queued package files. Closing hides to the tray unless a quit is under way. QuitAsync
 * shuts plugins down, can relaunch, and closes; OnClosed saves the placement and exits. The flags
 * _shellReady, _startupDone, _quitting, _shutdownDone and _closed decide which handlers still act.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Numerics;
using System.Runtime.CompilerServices;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Pages;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.App.Services.Updates;
using ArtistAssistant.App.Services.Upgrade;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Windows.AppNotifications;
using Windows.Graphics;
using Windows.System;
using IOPath = System.IO.Path;

namespace ArtistAssistant.App;

public sealed partial class MainWindow : Window, IAppWindow
{
    /// <summary>
    /// Minimum client size in effective pixels. ApplyMinimumSize scales these by DPI and adds the
    /// frame. IsReachable compares a saved rectangle's width and height directly against them.
    /// </summary>
    private const int MinWidth = 360;
    private const int MinHeight = 500;
    private const uint WmEndSession = 0x0016;
    /// <summary>
    /// ScheduleSplash's one-shot timer shows the splash only if startup is still running after this
    /// long.
    /// </summary>
    private static readonly TimeSpan SplashDelay = TimeSpan.FromMilliseconds(300);

    private readonly ISettingsService _settings;
    private readonly IThemeService _theme;
    private readonly INavigationService _navigation;
    private readonly LayoutService _layout;
    private readonly ILogger<MainWindow> _logger;
    private readonly OverlappedPresenter _overlapped;
    private readonly InputNonClientPointerSource _nonClient;
    /// <summary>
    /// The last position and size seen while the window was Restored and not full screen.
    /// RestorePlacement and OnAppWindowChanged set it, and it is what gets saved on close and at
    /// session end. It stays unassigned until RestorePlacement runs in the constructor.
    /// </summary>
    private WindowRect _restoredBounds = null!;
    /// <summary>
    /// Recorded when full screen is entered. Leaving full screen uses it to re-maximize, and saving
    /// the placement uses it in place of the full-screen presenter state.
    /// </summary>
    private bool _wasMaximizedBeforeFullScreen;
    /// <summary>
    /// Set once QuitAsync begins. Repeat calls become no-ops, and any further close request is
    /// routed to quitting instead of hiding to the tray.
    /// </summary>
    private bool _quitting;
    private bool _closed;
    /// <summary>
    /// Set just before QuitAsync calls Close(). This is the only way OnAppWindowClosing lets a
    /// close go through instead of cancelling it.
    /// </summary>
    private bool _shutdownDone;
    /// <summary>
    /// Placement snapshot taken by QuitAsync before it hides the window and awaits plugin shutdown.
    /// OnClosed prefers it over the live presenter state.
    /// </summary>
    private (WindowRect Bounds, bool Maximized)? _closingBounds;
    /// <summary>
    /// The DPI scale last applied by ApplyMinimumSize. The XamlRoot.Changed handler reapplies the
    /// minimums only when the rasterization scale differs from it.
    /// </summary>
    private double _minimumSizeScale;
    /// <summary>
    /// True while an UpdateCaptionInset work item is queued, so a burst of resize events queues one
    /// item, not many.
    /// </summary>
    private bool _captionInsetQueued;
    /// <summary>
    /// Ensures the taskbar overlay is attached on the first activation only, once the window handle
    /// exists.
    /// </summary>
    private bool _taskbarAttached;
    /// <summary>
    /// True only after EnterShell shows the navigation view. It gates title bar buttons, shortcuts,
    /// plugin accelerators, saving LastPage and the focus scope.
    /// </summary>
    private bool _shellReady;
    /// <summary>
    /// Set after plugins have started. Until then ProcessPendingFilesAsync returns immediately and
    /// the splash timer's tick does nothing.
    /// </summary>
    private bool _startupDone;
    /// <summary>
    /// Guards ProcessPendingFilesAsync so only one drain loop runs at a time. Later callers just
    /// add files to the queue.
    /// </summary>
    private bool _processingFiles;
    private bool _splashVisible;
    private Microsoft.UI.Dispatching.DispatcherQueueTimer? _splashTimer;
    /// <summary>
    /// Keeps the delegate passed to SetWindowSubclass referenced. Otherwise the garbage collector
    /// could reclaim it while native code still calls it.
    /// </summary>
    private Windows.Win32.UI.Shell.SUBCLASSPROC? _subclassProc;
    private PluginHost _plugins = null!;
    /// <summary>
    /// The passthrough rectangles last sent to the non-client input source. They are compared so
    /// SetRegionRects runs only when the title bar buttons actually moved.
    /// </summary>
    private RectInt32[] _passthrough = [];

    public bool IsCenterOpen => Center.Visibility == Visibility.Visible;

    public ToastHost ToastLayer => Toasts;

    public NotificationCenter CenterPanel => Center;

    public StackPanel BannerLayer => BannerHost;

    public StackPanel InfoBarLayer => PageInfoBarHost;

    public DialogPresenter Dialogs => _dialogs;

    public TrayService Tray => _tray;

    public InfoBadge? PluginManagerDot => PluginManagerItem.InfoBadge;

    public NavigationViewItem PluginManagerNavItem => PluginManagerItem;

    private readonly DialogPresenter _dialogs = new();

    /// <summary>
    /// -1 means the count has not been seen yet, so the first badge update never plays the pop
    /// animation.
    /// </summary>
    private int _lastUnread = -1;
    private int _lastStoreUpdates = -1;

    private FeedbackService _feedback = null!;
    private BadgeService _badges = null!;
    private TrayService _tray = null!;
    private TaskbarOverlay _taskbar = null!;
    private IWindowsNotifications _windowsNotifications = null!;

    /// <summary>
    /// Resolves the feedback, badge, tray, taskbar and notification services and subscribes the UI
    /// to them. It reads _navigation and _layout, so it must run after the constructor has assigned
    /// them. It ends with a first banner build, a badge refresh and _feedback.Start.
    /// </summary>
    private void InitFeedback()
    {
        _feedback = App.GetService<FeedbackService>();
        _badges = App.GetService<BadgeService>();
        _tray = App.GetService<TrayService>();
        _taskbar = App.GetService<TaskbarOverlay>();
        _windowsNotifications = App.GetService<IWindowsNotifications>();

        _feedback.ToastRequested += (_, model) => Toasts.Show(model);
        _feedback.Banners.CollectionChanged += OnBannersChanged;
        // Passes only the newly added models, so only those animate in. A removal or reset passes
        // null and rebuilds everything without animation.
        _feedback.PageInfoBars.CollectionChanged += (_, e) =>
            RebuildPageInfoBars(e.NewItems?.OfType<PageInfoBarModel>().ToList());
        // Info bars are filtered by the current page key, so every navigation rebuilds them.
        _navigation.Navigated += (_, _) => RebuildPageInfoBars();
        _layout.Changed += (_, _) =>
        {
            PlaceCenter();
            RebuildPageInfoBars();
        };
        _badges.Changed += (_, _) => UpdateBadges();
        // The store may raise Changed off the UI thread. The badge is updated directly when
        // already on the dispatcher thread and enqueued otherwise.
        App.GetService<StoreService>().Changed += (_, _) =>
        {
            if (DispatcherQueue.HasThreadAccess) UpdatePluginManagerBadge();
            else DispatcherQueue.TryEnqueue(UpdatePluginManagerBadge);
        };
        // The Plugin Manager badge changes shape with the sidebar's state, so display mode and
        // pane changes re-evaluate it.
        NavView.DisplayModeChanged += (_, _) => UpdatePluginManagerBadge();
        NavView.PaneOpened += (_, _) => UpdatePluginManagerBadge();
        NavView.PaneClosed += (_, _) => UpdatePluginManagerBadge();
        Center.CloseRequested += (_, _) => CloseCenter();

        AppWindow.Closing += OnAppWindowClosing;
        Activated += (_, _) =>
        {
            // Activated fires on every activation. The flag limits attaching the overlay and the
            // first badge refresh to the first one.
            if (_taskbarAttached) return;
            _taskbarAttached = true;
            _taskbar.Attach(WinRT.Interop.WindowNative.GetWindowHandle(this));
            UpdateBadges();
        };
        // The tray icon gets two callbacks: one to show the window and one that really quits.
        _tray.Create(() => ShowAndActivate(), () => Quit());

        RebuildBanners();
        UpdateBadges();
        _feedback.Start();
    }

    /// <summary>
    /// Visible and not minimized. ProcessPendingFilesAsync uses it to decide whether to bring the
    /// window forward before installing.
    /// </summary>
    public bool IsVisibleToUser =>
        AppWindow.IsVisible && AppWindow.Presenter is not OverlappedPresenter { State: OverlappedPresenterState.Minimized };

    public void ShowAndActivate()
    {
        AppWindow.Show();
        // Show alone does not undo a minimized state, so the presenter is restored before the
        // window is activated.
        if (_overlapped.State == OverlappedPresenterState.Minimized)
            _overlapped.Restore();
        Activate();
        _taskbar.Set(_badges.Taskbar.IconFile, _badges.Taskbar.Description, true);
    }

    public void OpenNotificationCenter()
    {
        if (!IsCenterOpen) ToggleCenter();
    }

    /// <summary>
    /// Dialogs are laid out for the current breakpoint and root width, and hosted on the root's
    /// XamlRoot.
    /// </summary>
    public Task<DialogResult> ShowDialogAsync(DialogSpec spec) =>
        _dialogs.ShowAsync(spec, Root.XamlRoot, _layout.Current, Root.ActualWidth);

    public Task<DialogSession> OpenDialogAsync(DialogSpec spec) =>
        _dialogs.OpenAsync(spec, Root.XamlRoot, _layout.Current, Root.ActualWidth);

    public WindowId WindowId => AppWindow.Id;

    /// <summary>
    /// Fire-and-forget: QuitAsync's own guard handles repeated requests.
    /// </summary>
    public void RestartApp() => _ = QuitAsync(restart: true);

    public void QuitForUpdate() => _ = QuitAsync(restart: false);

    private void OnAppWindowClosing(AppWindow sender, AppWindowClosingEventArgs args)
    {
        // Once QuitAsync has finished, the close is allowed to proceed to OnClosed.
        if (_shutdownDone) return;

        // Every other close is cancelled. It becomes either a full quit or a hide to the tray.
        args.Cancel = true;
        if (_quitting || _settings.Current.Startup.CloseAction == CloseAction.Quit)
        {
            _ = QuitAsync(false);
            return;
        }

        // Closes the notification center so it is not left open when the window is shown again
        // from the tray.
        CloseCenter();
        AppWindow.Hide();
        _logger.LogInformation("Window hidden to the tray");

        // The "still running" notice appears once per installation. The flag is saved right after
        // the first hide.
        if (!_settings.Current.Startup.TrayNoticeShown)
        {
            _windowsNotifications.ShowStillRunning();
            _settings.Update(s => s.Startup.TrayNoticeShown = true);
        }
    }

    // The tray menu's exit path: really quits instead of hiding to the tray.
    public void Quit() => _ = QuitAsync(false);

    /// <summary>
    /// Runs the shutdown steps in a fixed order: guard against reentry, close the center, snapshot
    /// the placement, hide the window, await plugin shutdown, optionally start a new process, and
    /// then Close. Plugin shutdown errors are logged and never stop the quit. Setting _shutdownDone
    /// before Close is what lets OnAppWindowClosing pass the close to OnClosed, which saves
    /// settings and exits.
    /// </summary>
    private async Task QuitAsync(bool restart)
    {
        if (_quitting) return;
        _quitting = true;
        CloseCenter();

        // Taken before Hide so the saved placement reflects the window as the user left it. In
        // full screen, the maximized state from before full screen is used.
        _closingBounds = (_restoredBounds,
            IsFullScreen ? _wasMaximizedBeforeFullScreen : _overlapped.State == OverlappedPresenterState.Maximized);
        AppWindow.Hide();

        try { await _plugins.ShutdownAsync(); }
        catch (Exception ex) { _logger.LogError(ex, "Plugin shutdown failed"); }

        // The relaunch keeps this start's arguments, minus the one-shot ones, and waits for this
        // process to exit.
        if (restart && Environment.ProcessPath is { } exe)
        {
            // UseShellExecute = false starts the executable directly. ArgumentList passes each
            // argument as its own item, so values containing spaces stay intact.
            var relaunch = new ProcessStartInfo(exe) { UseShellExecute = false };
            foreach (var arg in RestartArguments()) relaunch.ArgumentList.Add(arg);
            Process.Start(relaunch);
        }

        _shutdownDone = true;
        Close();
    }

    /// <summary>
    /// Rebuilds the command line for a restart. For example, the arguments [--restart-wait, 4120,
    /// x.aaplugin, --ui-audit, spec, -v] become [-v, --restart-wait, &lt;this pid&gt;].
    /// --restart-wait and --ui-audit each drop the value after them too. --minimized and --exit
    /// drop only themselves. Any argument ending in .aaplugin is dropped. Element 0, the executable
    /// path, is skipped.
    /// </summary>
    private static List<string> RestartArguments()
    {
        var result = new List<string>();
        var args = Environment.GetCommandLineArgs().Skip(1).ToList();
        for (var i = 0; i < args.Count; i++)
        {
            if (args[i] == "--restart-wait") { i++; continue; }
            if (args[i].EndsWith(".aaplugin", StringComparison.OrdinalIgnoreCase)) continue;
            if (args[i] is "--minimized" or "--ui-audit" or "--exit")
            {
                if (args[i] == "--ui-audit") i++;
                continue;
            }
            result.Add(args[i]);
        }
        // The new process gets this process's id so it can wait for this one to exit first.
        result.Add("--restart-wait");
        result.Add(Environment.ProcessId.ToString(CultureInfo.InvariantCulture));
        return result;
    }

    /// <summary>
    /// Called from OnClosed. It disposes the tray icon and the taskbar overlay.
    /// </summary>
    private void ShutdownFeedback()
    {
        _tray.Dispose();
        _taskbar.Dispose();
    }

    public void ToggleCenter()
    {
        if (IsCenterOpen)
        {
            CloseCenter();
            return;
        }
        // Placed before it becomes visible, so the first rendered frame already has the right size
        // and alignment for the current breakpoint.
        PlaceCenter();
        Center.Visibility = Visibility.Visible;
        CenterScrim.Visibility = Visibility.Visible;
        Center.Opened();
        AnimateCenterIn();
    }

    public void CloseCenter()
    {
        // No-op when already closed. After closing, keyboard focus returns to the bell button that
        // opens the panel.
        if (!IsCenterOpen) return;
        Center.Visibility = Visibility.Collapsed;
        CenterScrim.Visibility = Visibility.Collapsed;
        Center.Closed();
        BellButton.Focus(FocusState.Programmatic);
    }

    /// <summary>
    /// A tap on the scrim behind the panel closes it. The event is marked handled so the press does
    /// not reach the content underneath.
    /// </summary>
    private void OnCenterScrimPressed(object sender, PointerRoutedEventArgs e)
    {
        CloseCenter();
        e.Handled = true;
    }

    /// <summary>
    /// Compact layout turns the panel into a full-window sheet over a tinted scrim. Wider layouts
    /// pin it top-right with an 8 px margin. There its width is the smaller of the resource width
    /// and the root width minus 16, and its maximum height is at least 200. For example, a 380
    /// resource width in a 300-wide root gives 284, and a 150-high overlay still allows 200.
    /// </summary>
    private void PlaceCenter()
    {
        var sheet = _layout.Current == Breakpoint.Compact;
        Center.SetSheetMode(sheet);
        if (sheet)
        {
            Center.HorizontalAlignment = HorizontalAlignment.Stretch;
            Center.VerticalAlignment = VerticalAlignment.Stretch;
            Center.Width = double.NaN;
            Center.MaxHeight = double.PositiveInfinity;
            Center.Margin = new Thickness(0);
            CenterScrim.Fill = (Brush)Application.Current.Resources["AAScrimBrush"];
            return;
        }

        Center.HorizontalAlignment = HorizontalAlignment.Right;
        Center.VerticalAlignment = VerticalAlignment.Top;
        Center.Width = Math.Min((double)Application.Current.Resources["AANotificationPanelWidth"],
            Math.Max(0, Root.ActualWidth - 16));
        Center.MaxHeight = Math.Max(200, OverlayLayer.ActualHeight - 16);
        Center.Margin = new Thickness(8);
        // A transparent brush, unlike a null fill, still takes pointer input. The invisible scrim
        // therefore catches clicks outside the panel and closes it.
        CenterScrim.Fill = new SolidColorBrush(Microsoft.UI.Colors.Transparent);
    }

    private static IMotion MotionService => App.GetService<IMotion>();

    /// <summary>
    /// Skipped when the chosen duration is zero. The sheet slides in from the right by the full
    /// root width over the Slow duration. The panel drops 12 px and fades in over Normal.
    /// Translation must be enabled on the element before "Translation" can be animated.
    /// </summary>
    private void AnimateCenterIn()
    {
        var motion = MotionService;
        var sheet = _layout.Current == Breakpoint.Compact;
        var duration = sheet ? motion.Slow : motion.Normal;
        if (duration == TimeSpan.Zero) return;

        ElementCompositionPreview.SetIsTranslationEnabled(Center, true);
        var visual = ElementCompositionPreview.GetElementVisual(Center);
        var compositor = visual.Compositor;

        var offset = compositor.CreateVector3KeyFrameAnimation();
        offset.InsertKeyFrame(0, sheet ? new Vector3((float)Root.ActualWidth, 0, 0) : new Vector3(0, -12, 0));
        offset.InsertKeyFrame(1, Vector3.Zero, motion.Decelerate(compositor));
        offset.Duration = duration;
        visual.StartAnimation("Translation", offset);

        if (!sheet)
        {
            var fade = compositor.CreateScalarKeyFrameAnimation();
            fade.InsertKeyFrame(0, 0);
            fade.InsertKeyFrame(1, 1, motion.Decelerate(compositor));
            fade.Duration = duration;
            visual.StartAnimation("Opacity", fade);
        }
    }

    /// <summary>
    /// Refreshes every badge from BadgeService: the bell's count, the do-not-disturb icon swap and
    /// the bell's accessible name. It then updates the Plugin Manager badge and re-applies the
    /// taskbar overlay.
    /// </summary>
    private void UpdateBadges()
    {
        var unread = _badges.Unread;
        BellBadge.Value = unread;
        BellBadge.Visibility = unread > 0 ? Visibility.Visible : Visibility.Collapsed;

        BellIcon.Visibility = _badges.DoNotDisturb ? Visibility.Collapsed : Visibility.Visible;
        BellOffIcon.Visibility = _badges.DoNotDisturb ? Visibility.Visible : Visibility.Collapsed;

        AutomationProperties.SetName(BellButton, unread > 0
            ? Loc.Format("TitleBar_NotificationsUnread", unread)
            : Loc.Get("TitleBar_NotificationsName"));

        // Pops only when the count changes to a positive value after the first observation. For
        // example, -1→2 (first call) does not pop, 2→3 pops, and 3→0 does not pop.
        if (unread != _lastUnread && unread > 0 && _lastUnread >= 0)
            PopBadge(BellBadge);
        _lastUnread = unread;

        UpdatePluginManagerBadge();

        var taskbar = _badges.Taskbar;
        _taskbar.Set(taskbar.IconFile, taskbar.Description, false);
    }

    // The sidebar's Plugin Manager marker: red for a problem, else how many updates are waiting.
    private void UpdatePluginManagerBadge()
    {
        var updates = App.GetService<StoreService>().Updates.Count;
        var name = Loc.Get("Nav_PluginManager/Content");

        if (_badges.PluginProblem)
        {
            if (PluginManagerItem.InfoBadge is not { Tag: "problem" })
            {
                PluginManagerItem.InfoBadge = new InfoBadge
                {
                    Width = 8, Height = 8, MinWidth = 8,
                    Background = (Brush)Application.Current.Resources["AAErrorBrush"],
                    Tag = "problem",
                };
                AutomationProperties.SetName(PluginManagerItem.InfoBadge!, Loc.Get("Nav_PluginProblem"));
            }
        }
        else if (updates > 0)
        {
            // The sidebar counts as open either in Expanded mode or while the pane is open in
            // another mode.
            var sidebarOpen = NavView.DisplayMode == NavigationViewDisplayMode.Expanded || NavView.IsPaneOpen;
            var wanted = sidebarOpen ? "updates" : "updates-dot";
            if (PluginManagerItem.InfoBadge is not { } badge || (string?)badge.Tag != wanted)
            {
                if (!sidebarOpen)
                    badge = new InfoBadge
                    {
                        Tag = wanted, Width = 7, Height = 7, MinWidth = 7,
                        Background = (Brush)Application.Current.Resources["AAAccentBrush"],
                    };
                else
                    badge = new InfoBadge
                    {
                        Tag = wanted,
                        Background = (Brush)Application.Current.Resources["AAAccentBrush"],
                        Foreground = (Brush)Application.Current.Resources["AATextOnAccentBrush"],
                    };
                PluginManagerItem.InfoBadge = badge;
            }
            if (sidebarOpen && badge.Value != updates)
                badge.Value = updates;
            AutomationProperties.SetName(badge, UpdatesText(updates));
            name = Loc.Format("Nav_PluginManagerUpdates", UpdatesText(updates));
            // Pops on any change of the update count after the first observation, whether it goes
            // up or down, as long as updates remain.
            if (updates != _lastStoreUpdates && _lastStoreUpdates >= 0) PopBadge(badge);
        }
        else
        {
            PluginManagerItem.InfoBadge = null;
        }
        // Recorded on every call, including the problem and empty branches. A count that comes
        // back unchanged after a problem clears therefore does not pop.
        _lastStoreUpdates = updates;
        AutomationProperties.SetName(PluginManagerItem, name);
    }

    /// <summary>
    /// Picks the singular resource for exactly one update. Every other count, including zero, uses
    /// the formatted plural.
    /// </summary>
    public static string UpdatesText(int n) => n == 1
        ? Loc.Get("Store_UpdatesOne")
        : Loc.Format("Store_UpdatesMany", n);

    /// <summary>
    /// Scales the badge from 0.4 up to 1.15 at 60% of the Slow duration and settles at 1, around a
    /// pivot at (8, 8). It does nothing when Slow is zero.
    /// </summary>
    private static void PopBadge(UIElement badge)
    {
        var motion = App.GetService<IMotion>();
        if (motion.Slow == TimeSpan.Zero) return;
        var visual = ElementCompositionPreview.GetElementVisual(badge);
        var compositor = visual.Compositor;
        visual.CenterPoint = new Vector3(8, 8, 0);
        var pop = compositor.CreateVector3KeyFrameAnimation();
        pop.InsertKeyFrame(0, new Vector3(0.4f, 0.4f, 1));
        pop.InsertKeyFrame(0.6f, new Vector3(1.15f, 1.15f, 1));
        pop.InsertKeyFrame(1, Vector3.One, motion.Decelerate(compositor));
        pop.Duration = motion.Slow;
        visual.StartAnimation("Scale", pop);
    }

    /// <summary>
    /// Only Add actions contribute models to animate. A removal, move or reset rebuilds the banners
    /// with an empty list, so nothing plays an entrance.
    /// </summary>
    private void OnBannersChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var added = e.Action == NotifyCollectionChangedAction.Add
            ? e.NewItems?.OfType<BannerModel>().ToList() ?? []
            : [];
        RebuildBanners(added);
    }

    /// <summary>
    /// Recreates every banner control from the model list on each change rather than patching the
    /// existing ones. Only models in the added list play their enter animation, and only once the
    /// control has loaded.
    /// </summary>
    private void RebuildBanners(IReadOnlyList<BannerModel>? added = null)
    {
        BannerHost.Children.Clear();
        var motion = App.GetService<IMotion>();
        foreach (var model in _feedback.Banners)
        {
            var banner = new AppBanner(model);
            BannerHost.Children.Add(banner);
            if (added != null && added.Contains(model))
                banner.Loaded += (_, _) => banner.PlayEnter(motion);
        }
    }

    /// <summary>
    /// Shows the info bars whose PageKey matches the current page. The host gets no padding when
    /// there are none, so an empty host takes no space. Otherwise it takes the page's horizontal
    /// padding and a top padding of 12 in Compact layout or 16 elsewhere.
    /// </summary>
    private void RebuildPageInfoBars(IReadOnlyList<PageInfoBarModel>? added = null)
    {
        PageInfoBarHost.Children.Clear();
        var models = _feedback.PageInfoBars.Where(b => b.PageKey == _navigation.CurrentKey).ToList();
        var layout = _layout.Current;
        var hPad = PageLayout.HorizontalPadding(layout);
        PageInfoBarHost.Padding = models.Count == 0
            ? new Thickness(0) : new Thickness(hPad, layout == Breakpoint.Compact ? 12 : 16, hPad, 0);
        foreach (var model in models)
        {
            var bar = new InfoBar
            {
                Severity = model.Severity switch
                {
                    Severity.Warning => InfoBarSeverity.Warning,
                    Severity.Error => InfoBarSeverity.Error,
                    Severity.Success => InfoBarSeverity.Success,
                    _ => InfoBarSeverity.Informational,
                },
                Title = model.Title,
                Message = model.Message ?? "",
                IsOpen = true,
                IsClosable = true,
                BorderBrush = (Brush)Application.Current.Resources[SeverityMap.Tokens(model.Severity).Border],
                BorderThickness = new Thickness(1),
                CornerRadius = (CornerRadius)Application.Current.Resources["AASettingsCardCornerRadius"],
            };
            // A single action goes into ActionButton. An action with extras becomes a wrapping
            // panel in the bar's content. When Action is null neither case matches, so no buttons
            // are added even if MoreActions has entries.
            switch (model.Action, model.MoreActions.Count)
            {
                case ({ } action, 0):
                    bar.ActionButton = ActionButton(action, model);
                    break;
                case ({ } action, _):
                    var panel = new FlowPanel
                    {
                        Spacing = 8, RowSpacing = 8, Margin = new Thickness(0, 0, 0, 12),
                    };
                    panel.Children.Add(ActionButton(action, model));
                    foreach (var extra in model.MoreActions) panel.Children.Add(ActionButton(extra, model));
                    bar.Content = panel;
                    break;
            }
            // Closing with the X tells the feedback service to drop the model. The resulting
            // collection change then rebuilds the host.
            bar.Closed += (_, _) => _feedback.ClosePageInfoBar(model);
            // Screen readers announce errors at once and interrupt current speech; other
            // severities wait politely.
            AutomationProperties.SetLiveSetting(bar, model.Severity == Severity.Error
                ? AutomationLiveSetting.Assertive : AutomationLiveSetting.Polite);
            PageInfoBarHost.Children.Add(bar);
            if (added != null && added.Contains(model))
                bar.Loaded += (_, _) => Motion.DropIn(bar, App.GetService<IMotion>());
        }
    }

    /// <summary>
    /// Builds an info bar button that first removes its bar and then runs the action. The bar is
    /// gone even if the action takes long or throws.
    /// </summary>
    private ButtonBase ActionButton(FeedbackAction action, PageInfoBarModel model)
    {
        var button = new Button
        {
            Content = action.Label,
            Style = (Style)Application.Current.Resources["AAButtonStyle"],
        };
        button.Click += async (_, _) =>
        {
            _feedback.ClosePageInfoBar(model);
            await action.Run();
        };
        return button;
    }

    public bool IsShellReady => _shellReady;

    public bool IsStartupDone => _startupDone;

    /// <summary>
    /// True while either the first-run page or the upgrade page is showing in the visible startup
    /// layer.
    /// </summary>
    public bool IsFirstRunActive =>
        StartupLayer.Visibility == Visibility.Visible && FirstRunFrame.Content is FirstRunPage or UpgradePage;

    /// <summary>
    /// Null unless the startup layer is visible and currently holds the upgrade page.
    /// </summary>
    public UpgradePage? Upgrade =>
        StartupLayer.Visibility != Visibility.Visible ? null : FirstRunFrame.Content as UpgradePage;

    public bool IsSplashVisible => _splashVisible;

    public string SplashStatusText => SplashStatus.Text;

    public FirstRunPage? FirstRun => FirstRunFrame.Content as FirstRunPage;

    public bool SplashShownThisStartup { get; private set; }

    public FrameworkElement StartupSurface => StartupLayer;

    /// <summary>
    /// Runs startup in order. It queues files, enters startup mode and hooks session end. Only when
    /// shown or after a crash does it activate the window and await its loaded root, which the
    /// crash dialog needs. It then schedules the splash, offers crash recovery, loads plugins with
    /// progress, and hides the splash. The upgrade screen or the shell comes last, followed by
    /// background services and the queued files. Progress maps to 35 + 55 × loaded / total: 3 of 6
    /// gives 62.5, and Math.Max turns a total of 0 into 35 instead of dividing by zero.
    /// </summary>
    public async Task StartAsync(bool show, IReadOnlyList<string> files)
    {
        foreach (var file in files) _pendingFiles.Enqueue(file);
        EnterStartupMode();
        StartEndSessionWatch();

        var crashed = Program.Session.PreviousSessionEndedBadly;
        if (show || crashed)
        {
            Activate();
            await _rootLoaded.Task;
        }
        ScheduleSplash();
        // Runs before the plugin start below, so choosing safe mode in the dialog is already saved
        // when plugins load.
        if (crashed) await ShowCrashRecoveryAsync();

        if (_settings.Current.Plugins.SafeMode)
            SetSplashStatus(Loc.Get("Splash_SafeMode"), 50);

        var progress = new Progress<(int Loaded, int Total)>(p =>
            SetSplashStatus(Loc.Format("Splash_LoadingPlugins", p.Loaded, p.Total),
                35 + 55d * p.Loaded / Math.Max(1, p.Total)));
        await _plugins.StartAsync(progress);
        SetSplashStatus(Loc.Get("Splash_AlmostReady"), 100);
        _startupDone = true;
        await HideSplashAsync();

        var upgrade = App.GetService<UpgradeService>();
        // Subscribed only after startup, so later upgrade requests switch the window back to the
        // upgrade screen.
        upgrade.ShowRequested += (_, resume) => ShowUpgrade(resume ? UpgradeScreen.Resume : UpgradeScreen.Welcome);
        // Precedence: resuming an upgrade, then the shell for a completed first run, then offering
        // the upgrade, and otherwise the first-run page.
        if (upgrade.ShouldResume) ShowUpgrade(UpgradeScreen.Resume);
        else if (_settings.Current.Startup.FirstRunCompleted) EnterShell(StartPageKey());
        else if (upgrade.ShouldOffer) ShowUpgrade(UpgradeScreen.Welcome);
        else ShowFirstRun();
        upgrade.UpdateReminders();

        _logger.LogInformation("Startup done (first run: {FirstRun}, minimized: {Minimized})",
            IsFirstRunActive, !show && !crashed);
        // Queued so focus is chosen after the new page has been laid out.
        DispatcherQueue.TryEnqueue(EnsureKeyboardFocus);
        AnnounceUpdated();
        App.GetService<UpdateService>().Start(DispatcherQueue);
        var store = App.GetService<StoreService>();
        store.ShowFinishedUpdates();
        store.Start(DispatcherQueue);
        // Fire-and-forget; _startupDone is now true, so the queue actually drains.
        _ = ProcessPendingFilesAsync();
    }

    /// <summary>
    /// Forces the window out of startup. It marks startup done, stops and hides the splash, enters
    /// the shell at home if it is not already up, and shows the window if it is hidden.
    /// </summary>
    public void RecoverFromFailedStartup()
    {
        _startupDone = true;
        _splashTimer?.Stop();
        Splash.Visibility = Visibility.Collapsed;
        _splashVisible = false;
        if (!_shellReady) EnterShell("home");
        if (!AppWindow.IsVisible) BringToFront();
    }

    private void EnsureKeyboardFocus()
    {
        // Does nothing after close or before the root has a XamlRoot.
        if (_closed || Root.XamlRoot is not { } xamlRoot) return;
        var focused = FocusManager.GetFocusedElement(xamlRoot);
        _logger.LogDebug("Window activated; focused element: {Element}", focused?.GetType().Name ?? "none");
        // Leaves focus alone when it already sits on a tab-stop control. Otherwise it tries the
        // first-run page's primary control, then the upgrade page's, then the first focusable
        // control in the content frame (shell) or startup layer, and finally the navigation view.
        if (focused is Control { IsTabStop: true }) return;

        if (FirstRun is { } firstRun)
        {
            firstRun.FocusPrimary();
            return;
        }
        if (Upgrade is { } upgrade)
        {
            upgrade.FocusPrimary();
            return;
        }

        DependencyObject scope = _shellReady ? ContentFrame : StartupLayer;
        if (FocusManager.FindFirstFocusableElement(scope) is Control control)
        {
            control.Focus(FocusState.Programmatic);
            return;
        }
        if (_shellReady) NavView.Focus(FocusState.Programmatic);
    }

    /// <summary>
    /// Uses the saved last page only when the setting asks for it and a page was saved. A plugin
    /// page whose plugin is now unavailable falls back to home.
    /// </summary>
    private string StartPageKey()
    {
        var settings = _settings.Current;
        var key = settings.Startup.OpenOn == StartPage.LastPage && settings.Window.LastPage is { } last
            ? last : "home";
        if (PluginKeys.IsPluginPage(key) && !IsPluginPageAvailable(key)) key = "home";
        return key;
    }

    /// <summary>
    /// Hides the shell chrome and shows the startup layer. The title bar layout is recomputed
    /// because its buttons are hidden whenever _shellReady is false.
    /// </summary>
    private void EnterStartupMode()
    {
        _shellReady = false;
        NavView.Visibility = Visibility.Collapsed;
        BannerHost.Visibility = Visibility.Collapsed;
        StartupLayer.Visibility = Visibility.Visible;
        ApplyTitleBarLayout(Root.ActualWidth);
    }

    /// <summary>
    /// Clearing FirstRunFrame makes IsFirstRunActive and Upgrade report false from here on. If the
    /// requested page cannot be navigated to, the shell lands on home.
    /// </summary>
    private void EnterShell(string pageKey)
    {
        StartupLayer.Visibility = Visibility.Collapsed;
        FirstRunFrame.Content = null;
        NavView.Visibility = Visibility.Visible;
        BannerHost.Visibility = Visibility.Visible;
        _shellReady = true;
        ApplyTitleBarLayout(Root.ActualWidth);
        if (!_navigation.Navigate(pageKey))
            _navigation.Navigate("home");
    }

    // The splash only appears when startup takes longer than the delay.
    private void ScheduleSplash()
    {
        // The status text and 10% progress are set up front, so the splash shows them if the timer
        // reveals it.
        SetSplashStatus(Loc.Get("Splash_Starting"), 10);
        _splashTimer = DispatcherQueue.CreateTimer();
        _splashTimer.Interval = SplashDelay;
        _splashTimer.IsRepeating = false;
        // The tick rechecks the flags because startup may have finished after the timer started.
        // Only the first reveal counts, and SplashShownThisStartup stays true afterwards.
        _splashTimer.Tick += (_, _) =>
        {
            if (_startupDone || _splashVisible) return;
            _splashVisible = true;
            SplashShownThisStartup = true;
            Splash.Visibility = Visibility.Visible;
            Fade(Splash, 0, 1, MotionService.Normal);
            // The icon pulses only when motion is enabled.
            if (MotionService.Enabled) SkeletonBlock.Pulse(SplashIcon);
        };
        _splashTimer.Start();
    }

    private void SetSplashStatus(string text, double percent)
    {
        SplashStatus.Text = text;
        SplashProgress.Value = percent;
    }

    /// <summary>
    /// Stopping the timer first means a splash that never appeared never will. A visible splash
    /// fades out over Fast. It is collapsed only after that delay, and its icon pulse (an Opacity
    /// animation) is then stopped.
    /// </summary>
    private async Task HideSplashAsync()
    {
        _splashTimer?.Stop();
        if (!_splashVisible) return;
        Fade(Splash, 1, 0, MotionService.Fast);
        if (MotionService.Fast > TimeSpan.Zero)
            await Task.Delay(MotionService.Fast);
        Splash.Visibility = Visibility.Collapsed;
        ElementCompositionPreview.GetElementVisual(SplashIcon).StopAnimation("Opacity");
        _splashVisible = false;
    }

    /// <summary>
    /// With zero duration the opacity is set directly. Otherwise the final value is set before the
    /// animation starts, so the visual keeps the target opacity once the animation ends.
    /// </summary>
    private static void Fade(UIElement element, float from, float to, TimeSpan duration)
    {
        var visual = ElementCompositionPreview.GetElementVisual(element);
        if (duration == TimeSpan.Zero)
        {
            visual.Opacity = to;
            return;
        }
        var fade = visual.Compositor.CreateScalarKeyFrameAnimation();
        fade.InsertKeyFrame(0, from);
        fade.InsertKeyFrame(1, to, visual.Compositor.CreateLinearEasingFunction());
        fade.Duration = duration;
        visual.Opacity = to;
        visual.StartAnimation("Opacity", fade);
    }

    /// <summary>
    /// Offers to start normally or in safe mode, with safe mode as the default button and a link
    /// that opens the logs folder. Pressing Esc returns no ButtonId, which is logged as normal.
    /// Only the "safe" choice changes settings, turning SafeMode on.
    /// </summary>
    private async Task ShowCrashRecoveryAsync()
    {
        _logger.LogWarning("The previous session didn't close properly");
        var paths = App.GetService<AppPaths>();
        var result = await ShowDialogAsync(new DialogSpec(
            Loc.Get("Dialog_Crash_Title"),
            Loc.Get("Dialog_Crash_Body"),
            [
                new DialogButton("normal", Loc.Get("Dialog_Crash_StartNormally"), DialogButtonKind.Normal, true, null, false),
                new DialogButton("safe", Loc.Get("Dialog_Crash_StartSafe"), DialogButtonKind.Primary, true, null, false),
            ],
            null,
            Loc.Get("Dialog_Crash_OpenLogs"),
            () => App.GetService<ILauncher>().OpenFolder(paths.LogsFolder),
            null,
            true,
            "safe",
            null,
            null,
            false));
        _logger.LogInformation("Crash recovery: {Choice}", result.ButtonId ?? "normal (Esc)");
        if (result.ButtonId == "safe")
            _settings.Update(s => s.Plugins.SafeMode = true);
    }

    /// <summary>
    /// Null when no dialog session is open.
    /// </summary>
    public Task<DialogResult>? CurrentDialogCompletion => _dialogs.CurrentSession?.Completion;

    private void ShowFirstRun()
    {
        StartupLayer.Visibility = Visibility.Visible;
        FirstRunFrame.Visibility = Visibility.Visible;
        FirstRunFrame.Navigate(typeof(FirstRunPage), null, MotionService.PageTransition);
    }

    /// <summary>
    /// Leaving the shell for the upgrade screen first saves the current page as LastPage, provided
    /// first run was already complete. The splash is collapsed in case startup left it showing.
    /// </summary>
    public void ShowUpgrade(UpgradeScreen screen)
    {
        if (_shellReady && _settings.Current.Startup.FirstRunCompleted)
            _settings.Update(s => s.Window.LastPage = _navigation.CurrentKey);
        EnterStartupMode();
        Splash.Visibility = Visibility.Collapsed;
        FirstRunFrame.Visibility = Visibility.Visible;
        FirstRunFrame.Navigate(typeof(UpgradePage), screen, MotionService.PageTransition);
        _logger.LogInformation("Switch from 5.x: {Screen}", screen);
    }

    /// <summary>
    /// Finishing an upgrade also counts as finishing first run. The reminders are refreshed once
    /// the shell is up.
    /// </summary>
    public void FinishUpgrade(string pageKey)
    {
        if (!_settings.Current.Startup.FirstRunCompleted)
            _settings.Update(s => s.Startup.FirstRunCompleted = true);
        EnterShell(pageKey);
        App.GetService<UpgradeService>().UpdateReminders();
    }

    /// <summary>
    /// If first run was already complete the shell opens at home; otherwise the first-run page
    /// follows.
    /// </summary>
    public void StartFreshAfterUpgrade()
    {
        if (_settings.Current.Startup.FirstRunCompleted)
        {
            FinishUpgrade("home");
            return;
        }
        ShowFirstRun();
    }

    /// <summary>
    /// A no-op unless a first-run or upgrade page is showing. ProcessPendingFilesAsync calls it
    /// after every successful install, and only a visible first run is ended. Finishing from the
    /// upgrade page also dismisses the upgrade offer.
    /// </summary>
    public void FinishFirstRun(string pageKey)
    {
        if (!IsFirstRunActive) return;
        if (FirstRunFrame.Content is UpgradePage)
            App.GetService<UpgradeService>().Dismiss();
        _settings.Update(s => s.Startup.FirstRunCompleted = true);
        _logger.LogInformation("First run finished → {Page}", pageKey);
        EnterShell(pageKey);
    }

    // A toast after the app itself was updated, offering the release notes.
    private void AnnounceUpdated()
    {
        // Records the running version every time it differs from the saved one. The toast appears
        // only when the previous version exists, both versions parse, and the current one is
        // strictly newer. A fresh install (no previous version) or a downgrade is just recorded.
        var previous = _settings.Current.Updates.LastRunVersion;
        if (previous == AppInfo.Version) return;
        _settings.Update(s => s.Updates.LastRunVersion = AppInfo.Version);

        if (previous == null || !SemVersion.TryParse(previous, out var before) ||
            !SemVersion.TryParse(AppInfo.Version, out var now) || now <= before)
            return;

        _logger.LogInformation("Updated from {Previous} to {Current}", previous, AppInfo.Version);
        _feedback.Toast(Severity.Success,
            Loc.Format("Toast_Updated_Title", AppInfo.Version),
            Loc.Get("Toast_Updated_Message"),
            new FeedbackAction(Loc.Get("Toast_Updated_Action"), () => AppDocuments.ShowReleaseNotesAsync(_feedback)));
    }

    /// <summary>
    /// Handles the arguments of a second start passed to this instance; element 0 is skipped. The
    /// window comes forward unless the start carried no packages and asked to stay minimized.
    /// Packages are queued, and before startup is done the drain returns early and StartAsync
    /// processes them later.
    /// </summary>
    public void OnRedirectedActivation(IReadOnlyList<string> args)
    {
        var files = StartupOptions.PluginFiles(args.Skip(1));
        var quiet = files.Count == 0 && args.Contains("--minimized");
        _logger.LogInformation("Activation from another start ({Count} package(s))", files.Count);
        if (!quiet) BringToFront();
        foreach (var file in files) _pendingFiles.Enqueue(file);
        _ = ProcessPendingFilesAsync();
    }

    /// <summary>
    /// Activation alone may not bring the window above other apps, so the foreground window is also
    /// set through Win32.
    /// </summary>
    private void BringToFront()
    {
        ShowAndActivate();
        Windows.Win32.PInvoke.SetForegroundWindow(new(WinRT.Interop.WindowNative.GetWindowHandle(this)));
    }

    /// <summary>
    /// Installs queued packages one at a time. It brings the window forward for each, and if an
    /// install is already running it waits for that to finish first. A successful install also ends
    /// an active first run, opening the shell at home.
    /// </summary>
    private async Task ProcessPendingFilesAsync()
    {
        if (!_startupDone || _processingFiles) return;
        _processingFiles = true;
        try
        {
            var flow = App.GetService<InstallFlow>();
            while (_pendingFiles.TryDequeue(out var file))
            {
                if (!IsVisibleToUser) BringToFront();
                if (flow.IsRunning) await WaitForInstallFlowAsync(flow);
                if (await flow.InstallAsync(file) == InstallFlowResult.Installed)
                    FinishFirstRun("home");
            }
        }
        finally
        {
            _processingFiles = false;
        }
    }

    /// <summary>
    /// Subscribes to Finished before checking IsRunning, so a flow that ends between the two steps
    /// still completes the task. When no flow is running, an already completed task is returned.
    /// </summary>
    private static Task WaitForInstallFlowAsync(InstallFlow flow)
    {
        var done = new TaskCompletionSource();

        void OnFinished(object? sender, InstallFlowResult result)
        {
            flow.Finished -= OnFinished;
            done.TrySetResult();
        }

        flow.Finished += OnFinished;
        return flow.IsRunning ? done.Task : Task.CompletedTask;
    }

    // Windows ending the session skips the normal close path, so the window is subclassed to
    // save what it can on WM_ENDSESSION.
    private void StartEndSessionWatch()
    {
        // Uses subclass id 1, the same id StopEndSessionWatch removes.
        _subclassProc = OnWindowMessage;
        Windows.Win32.PInvoke.SetWindowSubclass(new(WinRT.Interop.WindowNative.GetWindowHandle(this)), _subclassProc, 1, 0);
    }

    private void StopEndSessionWatch()
    {
        if (_subclassProc == null) return;
        Windows.Win32.PInvoke.RemoveWindowSubclass(new(WinRT.Interop.WindowNative.GetWindowHandle(this)), _subclassProc, 1);
        _subclassProc = null;
    }

    /// <summary>
    /// Acts only on WM_ENDSESSION with a nonzero wParam, meaning the session really is ending. It
    /// saves placement and the last page as OnClosed would, logs any save error, records the end
    /// with Program.Session and flushes the Serilog log. Every message, this one included, still
    /// goes on to DefSubclassProc.
    /// </summary>
    private Windows.Win32.Foundation.LRESULT OnWindowMessage(Windows.Win32.Foundation.HWND hwnd, uint message,
        Windows.Win32.Foundation.WPARAM wParam, Windows.Win32.Foundation.LPARAM lParam, nuint id, nuint data)
    {
        if (message == WmEndSession && wParam.Value != 0)
        {
            _logger.LogInformation("Windows is ending the session");
            try
            {
                var maximized = IsFullScreen
                    ? _wasMaximizedBeforeFullScreen
                    : _overlapped.State == OverlappedPresenterState.Maximized;
                _settings.Update(s =>
                {
                    s.Window.Bounds = _restoredBounds;
                    s.Window.IsMaximized = maximized;
                    if (_shellReady) s.Window.LastPage = _navigation.CurrentKey;
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Couldn't save at session end");
            }
            Program.Session.End();
            Serilog.Log.CloseAndFlush();
        }
        return Windows.Win32.PInvoke.DefSubclassProc(hwnd, message, wParam, lParam);
    }

    public PluginHost Plugins => _plugins;

    public IReadOnlyList<NavigationViewItem> PluginNavItemsList => PluginNavItems().ToList();

    public bool AddPluginItemVisible => AddPluginItem.Visibility == Visibility.Visible;

    /// <summary>
    /// Hands the plugin host a window-scoped service bundle. The dispatcher and window id are
    /// passed as getters and navigation as a method. Changes to the saved nav order rebuild the
    /// plugin menu items through the dispatcher queue.
    /// </summary>
    private void InitPlugins()
    {
        _plugins = App.GetService<PluginHost>();
        _plugins.AttachWindow(new PluginServices(
            App.GetService<AppPaths>(),
            _feedback,
            _layout,
            App.GetService<ILoggerFactory>(),
            () => DispatcherQueue,
            () => AppWindow.Id,
            NavigateTo), DispatcherQueue);
        _plugins.Changed += (_, _) => OnPluginsChanged();
        _settings.Changed += (_, e) =>
        {
            if (!e.Previous.Plugins.NavOrder.SequenceEqual(e.Current.Plugins.NavOrder))
                DispatcherQueue.TryEnqueue(RebuildPluginNavItems);
        };
    }

    /// <summary>
    /// Enabled plugins whose installed state allows a sidebar entry, sorted by plugin id against
    /// the saved NavOrder.
    /// </summary>
    private List<PluginRuntime> PluginsInMenuOrder() =>
        NavOrder.Sort(
            _plugins.Plugins.Where(p => p.IsEnabled && p.Installed.State.ShowInNavigation),
            p => p.Id,
            _settings.Current.Plugins.NavOrder);

    /// <summary>
    /// Each menu plugin takes its icon from its first page marked for navigation. With no such
    /// page, or an empty glyph, it gets the generic plugin glyph.
    /// </summary>
    public IReadOnlyList<MenuPlugin> PluginsInMenu() =>
        PluginsInMenuOrder().Select(p =>
        {
            var shown = p.RegisteredPages.FirstOrDefault(page => page.Registration.ShowInNavigation);
            if (shown == null)
                return new MenuPlugin(p.Id, p.Name, Glyphs.Plugin, null);
            return new MenuPlugin(p.Id, p.Name,
                string.IsNullOrEmpty(shown.Registration.IconGlyph) ? Glyphs.Plugin : shown.Registration.IconGlyph,
                shown.Registration.IconPathData);
        }).ToList();

    /// <summary>
    /// Falls back to the font glyph when there is no path data or the data does not parse.
    /// </summary>
    public IconElement MenuIcon(MenuPlugin plugin)
    {
        if (plugin.IconPath is { Length: > 0 } path && PathIcon(path) is { } icon)
            return icon;
        return new FontIcon { Glyph = plugin.Glyph, FontSize = 16 };
    }

    /// <summary>
    /// Moves are computed against the order actually shown, so a delta of -1 moves the plugin past
    /// the previous visible entry.
    /// </summary>
    public void MovePluginInMenu(string id, int delta)
    {
        var shown = PluginsInMenu().Select(p => p.Id).ToList();
        _settings.Update(s => s.Plugins.NavOrder = NavOrder.Move(s.Plugins.NavOrder, shown, id, delta));
    }

    /// <summary>
    /// After plugin changes, if the current page belongs to a plugin that is no longer available,
    /// the window navigates home.
    /// </summary>
    private void OnPluginsChanged()
    {
        RebuildPluginNavItems();
        RebuildPluginAccelerators();
        var current = _navigation.CurrentKey;
        if (PluginKeys.IsPluginPage(current) && !IsPluginPageAvailable(current))
            _navigation.Navigate("home");
    }

    /// <summary>
    /// A registered page is available while its owning plugin is enabled. Otherwise the key must be
    /// the placeholder key of an enabled plugin that is neither Off nor Paused.
    /// </summary>
    public bool IsPluginPageAvailable(string key)
    {
        if (_plugins.FindPage(key) is { } page) return page.Owner.IsEnabled;
        var plugin = _plugins.Find(PluginKeys.PluginId(key));
        return plugin != null && plugin.IsEnabled && key == plugin.PlaceholderKey &&
               plugin.State is not (PluginState.Off or PluginState.Paused);
    }

    // One sidebar entry per shown page of a running plugin, else a placeholder while it loads or
    // after it failed.
    private List<NavEntry> PluginNavEntries()
    {
        // The case order matters. Crashed with no pages matches the problem-placeholder case
        // before reaching the Running/Crashed case. Crashed with pages keeps its page entries,
        // each flagged as a problem. Any other state, such as Off or Paused, adds no entry.
        var entries = new List<NavEntry>();
        foreach (var plugin in PluginsInMenuOrder())
        {
            var pages = plugin.RegisteredPages.Where(page => page.Registration.ShowInNavigation).ToList();
            switch (plugin.State)
            {
                case PluginState.NotLoaded or PluginState.Loading:
                    entries.Add(new NavEntry(plugin.PlaceholderKey, plugin.Name, Glyphs.Plugin,
                        plugin.State == PluginState.Loading, false));
                    break;
                case PluginState.Failed:
                case PluginState.Crashed when pages.Count == 0:
                    entries.Add(new NavEntry(plugin.PlaceholderKey, plugin.Name, Glyphs.Plugin, false, true));
                    break;
                case PluginState.Running or PluginState.Crashed:
                    entries.AddRange(pages.Select(page => new NavEntry(page.HostKey, page.Registration.Title,
                        page.Registration.IconGlyph, false, plugin.State == PluginState.Crashed, page.Badge,
                        page.Registration.IconPathData)));
                    break;
            }
        }
        return entries;
    }

    /// <summary>
    /// Plugin items are recognized by a string Tag that is a plugin page key.
    /// </summary>
    private IEnumerable<NavigationViewItem> PluginNavItems() =>
        NavView.MenuItems.OfType<NavigationViewItem>()
            .Where(i => i.Tag is string key && PluginKeys.IsPluginPage(key));

    /// <summary>
    /// Reconciles the plugin menu with the current entries instead of clearing it. Items with no
    /// matching entry fade out. The entries are then walked in order from just after
    /// PluginsSeparator: a new item is inserted and animated, an existing item out of place is
    /// moved, and each item's content is refreshed. For example, with the separator at index 3, the
    /// first plugin item ends up at index 4, the second at 5, and so on.
    /// </summary>
    private void RebuildPluginNavItems()
    {
        var entries = PluginNavEntries();
        var existing = PluginNavItems().ToList();
        foreach (var stale in existing.Where(i => entries.All(e => e.Key != (string?)i.Tag)))
            RemoveNavItemAnimated(stale);

        var index = NavView.MenuItems.IndexOf(PluginsSeparator) + 1;
        foreach (var entry in entries)
        {
            var item = existing.FirstOrDefault(i => (string?)i.Tag == entry.Key);
            if (item == null)
            {
                item = new NavigationViewItem { Tag = entry.Key };
                NavView.MenuItems.Insert(index, item);
                AnimateNavItemIn(item);
            }
            else if (NavView.MenuItems.IndexOf(item) != index)
            {
                // A NavigationView item is moved by removing it and inserting it again.
                NavView.MenuItems.Remove(item);
                NavView.MenuItems.Insert(index, item);
            }
            UpdateNavItem(item, entry);
            index++;
        }

        // The Add-plugin entry appears only when no plugin has a sidebar entry.
        AddPluginItem.Visibility = entries.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        var current = _navigation.CurrentKey;
        // Re-selects the current plugin page, because moves and inserts can drop the selection. If
        // the item is not found, the selection is left as it was.
        if (current != null && PluginKeys.IsPluginPage(current))
            NavView.SelectedItem = PluginNavItems().FirstOrDefault(i => (string?)i.Tag == current) ?? NavView.SelectedItem;
        // Newly inserted items get the density's item height too.
        ApplyNavItemHeight();
    }

    /// <summary>
    /// A loading entry shows its title with a small progress ring in a second column. Icons are
    /// replaced only when the source changes; a PathIcon keeps its path data in Tag for that
    /// comparison. The badge shows a problem first, then a count, then nothing. A count is also
    /// appended to the item's accessible name.
    /// </summary>
    private void UpdateNavItem(NavigationViewItem item, NavEntry entry)
    {
        var text = new TextBlock
        {
            Text = entry.Title,
            TextTrimming = TextTrimming.CharacterEllipsis,
            VerticalAlignment = VerticalAlignment.Center,
        };
        if (entry.Loading)
        {
            var grid = new Grid { ColumnSpacing = 8 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(text);
            var ring = new ProgressRing { Width = 16, Height = 16, IsActive = true, Margin = new Thickness(0, 0, 8, 0) };
            Grid.SetColumn(ring, 1);
            grid.Children.Add(ring);
            item.Content = grid;
        }
        else
        {
            item.Content = text;
        }
        AutomationProperties.SetName(item, entry.Title);
        ToolTipService.SetToolTip(item, entry.Title);

        if (entry.IconPath is { Length: > 0 } path && PathIcon(path) is { } pathIcon)
        {
            if (item.Icon is not Microsoft.UI.Xaml.Controls.PathIcon { Tag: string tag } || tag != path)
                item.Icon = pathIcon;
        }
        else if (item.Icon is not FontIcon font || font.Glyph != entry.Glyph)
        {
            item.Icon = new FontIcon { Glyph = string.IsNullOrEmpty(entry.Glyph) ? Glyphs.Plugin : entry.Glyph };
        }

        if (entry.Problem)
        {
            if (item.InfoBadge is not { Tag: "problem" })
            {
                item.InfoBadge = new InfoBadge
                {
                    Width = 8, Height = 8, MinWidth = 8,
                    Background = (Brush)Application.Current.Resources["AAErrorBrush"],
                    Tag = "problem",
                };
                AutomationProperties.SetName(item.InfoBadge, Loc.Get("Nav_PluginProblem"));
            }
        }
        else if (entry.Badge > 0)
        {
            var badge = item.InfoBadge;
            if (badge is not { Tag: "count" })
            {
                badge = new InfoBadge { Tag = "count" };
                item.InfoBadge = badge;
            }
            if (badge.Value != entry.Badge)
                badge.Value = entry.Badge;
            var count = Loc.Format("Nav_PluginBadge", entry.Badge);
            AutomationProperties.SetName(badge, count);
            AutomationProperties.SetName(item, entry.Title + ", " + count);
        }
        else
        {
            item.InfoBadge = null;
        }
    }

    // Plugin icon path data is drawn on a 24-unit grid, scaled down to the 16 px nav icon.
    private Microsoft.UI.Xaml.Controls.PathIcon? PathIcon(string data)
    {
        try
        {
            var geometry = (Geometry)XamlBindingHelper.ConvertValue(typeof(Geometry), data);
            geometry.Transform = new ScaleTransform { ScaleX = 2.0 / 3, ScaleY = 2.0 / 3 };
            return new Microsoft.UI.Xaml.Controls.PathIcon { Data = geometry, Width = 16, Height = 16, Tag = data };
        }
        catch (Exception ex)
        {
            _logger.LogWarning("A plugin's nav icon path isn't valid path data: {Error}", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Does nothing when Slow is zero. The slide-and-fade waits for Loaded, when the item's
    /// container is in the tree, and the handler removes itself so it plays only once.
    /// </summary>
    private void AnimateNavItemIn(NavigationViewItem item)
    {
        var motion = App.GetService<IMotion>();
        if (motion.Slow == TimeSpan.Zero) return;

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            item.Loaded -= OnLoaded;
            ElementCompositionPreview.SetIsTranslationEnabled(item, true);
            var visual = ElementCompositionPreview.GetElementVisual(item);
            var compositor = visual.Compositor;

            var slide = compositor.CreateVector3KeyFrameAnimation();
            slide.InsertKeyFrame(0, new Vector3(-12, 0, 0));
            slide.InsertKeyFrame(1, Vector3.Zero, motion.Decelerate(compositor));
            slide.Duration = motion.Slow;

            var fade = compositor.CreateScalarKeyFrameAnimation();
            fade.InsertKeyFrame(0, 0);
            fade.InsertKeyFrame(1, 1, motion.Decelerate(compositor));
            fade.Duration = motion.Slow;

            visual.StartAnimation("Translation", slide);
            visual.StartAnimation("Opacity", fade);
        }

        item.Loaded += OnLoaded;
    }

    private void RemoveNavItemAnimated(NavigationViewItem item)
    {
        var motion = App.GetService<IMotion>();
        // Renames the tag at once so, while it fades, the item no longer equals any entry key.
        item.Tag = "removing:" + item.Tag?.ToString();
        // Items not yet loaded, or any item when motion is off, are removed immediately.
        if (motion.Fast == TimeSpan.Zero || !item.IsLoaded)
        {
            NavView.MenuItems.Remove(item);
            return;
        }

        var visual = ElementCompositionPreview.GetElementVisual(item);
        var compositor = visual.Compositor;
        // The scoped batch reports when the fade ends, and removal is then queued on the UI
        // thread.
        var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
        var fade = compositor.CreateScalarKeyFrameAnimation();
        fade.InsertKeyFrame(1, 0, motion.Accelerate(compositor));
        fade.Duration = motion.Fast;
        visual.StartAnimation("Opacity", fade);
        batch.End();
        batch.Completed += (_, _) => DispatcherQueue.TryEnqueue(() => NavView.MenuItems.Remove(item));
    }

    /// <summary>
    /// Removes the plugin accelerators added last time and adds one for each plugin command whose
    /// gesture parses. Unparsable gestures are skipped. Before the shell is ready a press is
    /// ignored and left unhandled.
    /// </summary>
    private void RebuildPluginAccelerators()
    {
        foreach (var accel in _pluginAccelerators)
            Root.KeyboardAccelerators.Remove(accel);
        _pluginAccelerators.Clear();

        foreach (var command in _plugins.Commands.Where(c => c.Gesture != null))
        {
            if (!Gesture.TryParse(command.Gesture, out var key, out var modifiers)) continue;
            var accel = new KeyboardAccelerator { Key = key, Modifiers = modifiers };
            accel.Invoked += async (_, e) =>
            {
                if (!_shellReady) return;
                e.Handled = true;
                await RunPluginCommandAsync(command);
            };
            Root.KeyboardAccelerators.Add(accel);
            _pluginAccelerators.Add(accel);
        }
    }

    /// <summary>
    /// Runs the command through the plugin host's guard, labelled with the command id, under its
    /// owning plugin.
    /// </summary>
    public Task RunPluginCommandAsync(PluginCommand command) =>
        _plugins.GuardAsync(command.Owner, "command " + command.Registration.Id, command.Registration.Execute);

    public CommandPalette CommandPalette => Palette;

    /// <summary>
    /// Closes the notification center before opening. It assigns the PaletteCommands method itself
    /// as the command source, not a list of commands.
    /// </summary>
    public void TogglePalette()
    {
        if (Palette.IsOpen)
        {
            Palette.Close();
            return;
        }
        CloseCenter();
        if (Palette.CommandSource == null)
            Palette.CommandSource = PaletteCommands;
        Palette.Open(_layout.Current, Root.ActualWidth);
    }

    /// <summary>
    /// Builds the palette entries in fixed groups: navigation, plugin pages, store, plugin actions,
    /// app and each plugin's own commands. Handler wraps synchronous actions as completed tasks. A
    /// running plugin lists its pages; a loading, unloaded, crashed or failed plugin lists its
    /// placeholder. Toggle labels such as safe mode and do not disturb reflect the state at build
    /// time.
    /// </summary>
    public List<PaletteCommand> PaletteCommands()
    {
        var navigate = Loc.Get("Palette_GroupNavigate");
        var plugins = Loc.Get("Palette_GroupPlugins");
        var app = Loc.Get("Palette_GroupApp");
        var commands = new List<PaletteCommand>
        {
            new("go-home", Loc.Get("Palette_GoHome"), navigate, null, Handler(() => NavigateTo("home"))),
            new("open-plugin-manager", Loc.Get("Palette_OpenPluginManager"), navigate, null, Handler(() => NavigateTo("plugins"))),
            new("open-settings", Loc.Get("Palette_OpenSettings"), navigate, "Ctrl+,", Handler(() => NavigateTo("settings"))),
        };

        foreach (var plugin in _plugins.Plugins.Where(p => p.IsEnabled))
        {
            if (plugin.State == PluginState.Running)
                commands.AddRange(plugin.RegisteredPages.Select(page => new PaletteCommand("open:" + page.HostKey,
                    Loc.Format("Palette_OpenPage", page.Registration.Title), plugins, null,
                    Handler(() => NavigateTo(page.HostKey)))));
            else if (plugin.State is PluginState.NotLoaded or PluginState.Loading or PluginState.Crashed or PluginState.Failed)
                commands.Add(new PaletteCommand("open:" + plugin.PlaceholderKey,
                    Loc.Format("Palette_OpenPage", plugin.Name), plugins, null,
                    Handler(() => NavigateTo(plugin.PlaceholderKey))));
        }

        var store = App.GetService<StoreService>();
        var storeGroup = Loc.Get("Palette_GroupStore");
        commands.Add(new PaletteCommand("store-browse", Loc.Get("Palette_BrowsePlugins"), storeGroup, null,
            Handler(() => store.ShowView("browse"))));
        commands.Add(new PaletteCommand("store-check", Loc.Get("Palette_CheckPluginUpdates"), storeGroup, null,
            store.CheckForUpdatesAsync));
        var updates = store.Updates.Count;
        // Offered only while at least one plugin update is waiting. It opens the installed view
        // before updating.
        if (updates > 0)
            commands.Add(new PaletteCommand("store-update-all", Loc.Format("Palette_UpdateAllPlugins", updates), storeGroup, null, () =>
            {
                store.ShowView("installed");
                return store.UpdateAllAsync();
            }));
        if (store.Current?.Catalog is { } catalog)
        {
            // Catalog entries not yet installed become install commands that open the entry's
            // details page.
            foreach (var entry in catalog.Plugins.Where(e => store.StateOf(e) == StorePluginState.NotInstalled))
            {
                var id = entry.Id;
                commands.Add(new PaletteCommand("store-install:" + id, Loc.Format("Palette_InstallPlugin", entry.Name),
                    storeGroup, null, Handler(() => store.ShowDetails(id))));
            }
        }

        var upgrade = App.GetService<UpgradeService>();
        if (upgrade.CanContinue)
            commands.Add(new PaletteCommand("upgrade-continue", Loc.Get("Palette_ContinueUpgrade"), storeGroup, null,
                Handler(() => upgrade.Show(upgrade.State.State == UpgradeState.InProgress))));

        var install = App.GetService<InstallFlow>();
        commands.Add(new PaletteCommand("install", Loc.Get("Palette_Install"), plugins, null, install.PickAndInstallAsync));
        commands.Add(new PaletteCommand("safe-mode",
            Loc.Get(_plugins.SafeMode ? "Palette_SafeModeOff" : "Palette_SafeModeOn"), plugins, null,
            Handler(() => _settings.Update(s => s.Plugins.SafeMode = !s.Plugins.SafeMode))));
        // The reload command appears only in developer mode, matching the Ctrl+R shortcut's own
        // check.
        if (_settings.Current.Advanced.DeveloperMode)
            commands.Add(new PaletteCommand("reload-plugins", Loc.Get("Palette_ReloadPlugins"),
                Loc.Get("Palette_GroupDeveloper"), "Ctrl+R", async () => await _plugins.ReloadAllAsync()));

        commands.Add(new PaletteCommand("show-notifications", Loc.Get("Palette_ShowNotifications"), app, "Ctrl+Shift+N",
            Handler(OpenNotificationCenter)));
        commands.Add(new PaletteCommand("dnd",
            Loc.Get(_settings.Current.Notifications.DoNotDisturb ? "Palette_DndOff" : "Palette_DndOn"), app, null,
            Handler(() => _settings.Update(s => s.Notifications.DoNotDisturb = !s.Notifications.DoNotDisturb))));
        commands.Add(new PaletteCommand("check-updates", Loc.Get("Palette_CheckForUpdates"), app, null,
            CheckForUpdatesFromPaletteAsync));
        commands.Add(new PaletteCommand("open-logs", Loc.Get("Palette_OpenLogs"), app, null,
            Handler(() => App.GetService<ILauncher>().OpenFolder(App.GetService<AppPaths>().LogsFolder))));

        foreach (var command in _plugins.Commands)
            commands.Add(new PaletteCommand("plugin:" + command.HostId, command.Registration.Title,
                command.Owner.Name, command.Gesture, () => RunPluginCommandAsync(command)));
        return commands;
    }

    /// <summary>
    /// Opens settings and scrolls the About section into view before starting the check.
    /// </summary>
    public async Task CheckForUpdatesFromPaletteAsync()
    {
        NavigateTo("settings");
        (ContentFrame.Content as SettingsPage)?.BringAboutIntoView();
        await App.GetService<UpdateService>().CheckAsync(true);
    }

    public bool IsFullScreen => AppWindow.Presenter.Kind == AppWindowPresenterKind.FullScreen;

    // A DPI change re-applies the scaled minimums through the XamlRoot event.
    private async void OnRootLoaded(object sender, RoutedEventArgs e)
    {
        Root.XamlRoot?.Changed += (root, _) =>
        {
            if (root.RasterizationScale != _minimumSizeScale)
                ApplyMinimumSize();
        };
        _logger.LogInformation(
            "Window sizes: outer {Outer}, client {Client}, app area {W}x{H} (scale {Scale}), title bar {TitleBar}",
            $"{AppWindow.Size.Width}x{AppWindow.Size.Height}",
            $"{AppWindow.ClientSize.Width}x{AppWindow.ClientSize.Height}",
            Root.ActualWidth, Root.ActualHeight, Root.XamlRoot?.RasterizationScale,
            AppWindow.TitleBar.Height);
        ApplyNavItemHeight();
        UpdatePaneChrome();
        _rootLoaded.TrySetResult();
    }

    /// <summary>
    /// Navigating from the overlay sidebar also closes it.
    /// </summary>
    public void NavigateTo(string key)
    {
        _navigation.Navigate(key);
        CloseOverlayPane();
    }

    /// <summary>
    /// Items without a string Tag are ignored. The add-plugin item opens the store's browse view
    /// instead of navigating.
    /// </summary>
    private void OnNavItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        var key = (args.InvokedItemContainer as FrameworkElement)?.Tag as string;
        switch (key)
        {
            case null: return;
            case "add-plugin": App.GetService<StoreService>().ShowView("browse"); break;
            default: NavigateTo(key); break;
        }
    }

    /// <summary>
    /// Adds a dashed outline inside the item template's LayoutRoot grid, spanning all its rows and
    /// columns. Loaded can fire more than once, so the outline is looked up by name first and not
    /// added twice.
    /// </summary>
    private void OnAddPluginItemLoaded(object sender, RoutedEventArgs e)
    {
        var pill = Descendants(AddPluginItem).OfType<Grid>().FirstOrDefault(g => g.Name == "LayoutRoot");
        if (pill == null || pill.Children.OfType<Rectangle>().Any(r => r.Name == "DashedOutline")) return;
        var outline = new Rectangle
        {
            Name = "DashedOutline",
            Stroke = (Brush)Application.Current.Resources["AAStrokeControlBrush"],
            StrokeThickness = 1,
            StrokeDashArray = new DoubleCollection { 3, 2 },
            RadiusX = 4, RadiusY = 4,
            IsHitTestVisible = false,
        };
        Grid.SetRowSpan(outline, Math.Max(1, pill.RowDefinitions.Count));
        Grid.SetColumnSpan(outline, Math.Max(1, pill.ColumnDefinitions.Count));
        pill.Children.Add(outline);
    }

    private void OnNavigated(object? sender, string key)
    {
        BackButton.IsEnabled = _navigation.CanGoBack;
        // Store detail pages have no item of their own, so the Plugin Manager item stays selected.
        var selectionKey = StoreKeys.IsDetails(key) ? "plugins" : key;
        NavView.SelectedItem = NavItems().FirstOrDefault(i => (string?)i.Tag == selectionKey);
    }

    /// <summary>
    /// Includes footer items, so settings-like entries in the footer also get selected and sized.
    /// </summary>
    private IEnumerable<NavigationViewItem> NavItems() =>
        NavView.MenuItems.Concat(NavView.FooterMenuItems).OfType<NavigationViewItem>();

    private void OnBackClick(object? sender, RoutedEventArgs e) => GoBack();

    public void GoBack()
    {
        _navigation.GoBack();
        CloseOverlayPane();
    }

    private void OnSearchClick(object? sender, RoutedEventArgs e) => TogglePalette();

    private void OnBellClick(object? sender, RoutedEventArgs e) => ToggleCenter();

    private void OnPaneToggleClick(object? sender, RoutedEventArgs e) => TogglePane();

    public void TogglePane() => NavView.IsPaneOpen = !NavView.IsPaneOpen;

    // The overlay sidebar (narrow window, opened like a drawer over the content). Expanded mode
    // keeps the pane open alongside the page, so there's nothing to dismiss there.
    private bool IsOverlayPaneOpen =>
        NavView.IsPaneOpen && NavView.DisplayMode != NavigationViewDisplayMode.Expanded;

    private void CloseOverlayPane()
    {
        if (IsOverlayPaneOpen)
            NavView.IsPaneOpen = false;
    }

    /// <summary>
    /// The scrim appears only in overlay mode. The plugin header shows while the pane is open, and
    /// the separator shows while it is closed.
    /// </summary>
    private void UpdatePaneChrome()
    {
        var open = NavView.IsPaneOpen;
        PaneScrim.Visibility = IsOverlayPaneOpen ? Visibility.Visible : Visibility.Collapsed;
        PluginsHeader.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
        PluginsSeparator.Visibility = open ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Sets the minimum height on each item's template grids. It runs after load, on density change
    /// and after plugin items are rebuilt.
    /// </summary>
    private void ApplyNavItemHeight()
    {
        var height = _theme.NavItemHeight;
        foreach (var item in NavItems())
            foreach (var grid in Descendants(item).OfType<Grid>()
                         .Where(g => g.Name is "LayoutRoot" or "ContentGrid"))
                grid.MinHeight = height;
    }

    /// <summary>
    /// The layout breakpoint is updated before the title bar so both use the new width.
    /// </summary>
    private void OnRootSizeChanged(object sender, SizeChangedEventArgs e)
    {
        _layout.Update(e.NewSize.Width);
        ApplyTitleBarLayout(e.NewSize.Width);
    }

    /// <summary>
    /// Every button stays hidden until the shell is ready; the title text is not gated. For
    /// example, at 1200 wide the search box shows without the pane toggle. At 800 the search button
    /// and pane toggle show instead. At 420 the title text is also hidden.
    /// </summary>
    private void ApplyTitleBarLayout(double width)
    {
        Visibility Show(bool visible) => visible && _shellReady ? Visibility.Visible : Visibility.Collapsed;

        var wide = width >= 1008;
        PaneToggleButton.Visibility = Show(!wide);
        BackButton.Visibility = Show(true); // greyed out when there is nothing to go back to
        SearchBox.Visibility = Show(wide);
        SearchButton.Visibility = Show(!wide);
        BellButton.Visibility = Show(true);
        TitleText.Visibility = width >= 440 ? Visibility.Visible : Visibility.Collapsed;

        // Match the one content margin in PageLayout so the splash doesn't reflow when the first
        // page appears.
        Splash.Padding = new Thickness(width < 641 ? 8 : 24);
        UpdateCaptionInset();
        UpdatePaneChrome();
    }

    // Keeps the title bar's last column as wide as the system caption buttons.
    private void UpdateCaptionInset()
    {
        // Queued at low priority so RightInset is read once Windows has finished resizing.
        if (_captionInsetQueued) return;
        _captionInsetQueued = true;
        DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
        {
            _captionInsetQueued = false;
            // Skipped after close and while minimized.
            if (_closed || _overlapped.State == OverlappedPresenterState.Minimized) return;
            var scale = Root.XamlRoot?.RasterizationScale ?? 1;
            // RightInset is in physical pixels and the column in effective ones. For example, 138
            // at scale 1.5 gives a 92-wide column.
            CaptionInsetColumn.Width = new GridLength(AppWindow.TitleBar.RightInset / scale);
        });
    }

    /// <summary>
    /// Runs on every title bar layout pass. The visible buttons' bounds are converted to physical
    /// pixels and marked as passthrough, so clicks reach them instead of dragging the window. For
    /// example, a 40×32 button at (48, 8) at scale 1.25 becomes (60, 10, 50, 40).
    /// </summary>
    private void UpdatePassthroughRegions()
    {
        if (_closed || Root.XamlRoot == null) return;
        var scale = Root.XamlRoot.RasterizationScale;
        var rects = new List<RectInt32>();
        foreach (FrameworkElement element in new FrameworkElement[]
                 { PaneToggleButton, BackButton, SearchBox, SearchButton, BellButton })
        {
            if (element.Visibility != Visibility.Visible || element.ActualWidth <= 0) continue;
            var origin = element.TransformToVisual(null)
                .TransformBounds(new Windows.Foundation.Rect(0, 0, element.ActualWidth, element.ActualHeight));
            rects.Add(new RectInt32(
                (int)Math.Round(origin.X * scale),
                (int)Math.Round(origin.Y * scale),
                (int)Math.Round(origin.Width * scale),
                (int)Math.Round(origin.Height * scale)));
        }
        if (rects.SequenceEqual(_passthrough)) return;
        _passthrough = rects.ToArray();
        _nonClient.SetRegionRects(NonClientRegionKind.Passthrough, _passthrough);
    }

    /// <summary>
    /// Returns the same controls plus the title icon and text, in effective pixels relative to the
    /// window, skipping hidden or zero-width ones.
    /// </summary>
    public IReadOnlyList<(string Name, Windows.Foundation.Rect Bounds)> TitleBarInteractiveBounds()
    {
        var bounds = new List<(string, Windows.Foundation.Rect)>();
        foreach (FrameworkElement element in new FrameworkElement[]
                 { PaneToggleButton, BackButton, TitleIcon, TitleText, SearchBox, SearchButton, BellButton })
            if (element.Visibility == Visibility.Visible && element.ActualWidth > 0)
                bounds.Add((element.Name, element.TransformToVisual(null)
                    .TransformBounds(new Windows.Foundation.Rect(0, 0, element.ActualWidth, element.ActualHeight))));
        return bounds;
    }

    public double CaptionInsetWidth => CaptionInsetColumn.ActualWidth;

    /// <summary>
    /// Caption buttons take their colors from the app's theme resources, with transparent
    /// backgrounds so the custom title bar shows behind them.
    /// </summary>
    private void StyleCaptionButtons()
    {
        var resources = Application.Current.Resources;
        var buttons = AppWindow.TitleBar;
        buttons.ButtonBackgroundColor = buttons.ButtonInactiveBackgroundColor = Microsoft.UI.Colors.Transparent;
        buttons.ButtonForegroundColor = (Windows.UI.Color)resources["AATextPrimaryColor"];
        buttons.ButtonInactiveForegroundColor = (Windows.UI.Color)resources["AATextMutedColor"];
        buttons.ButtonHoverBackgroundColor = (Windows.UI.Color)resources["AASubtleHoverColor"];
        buttons.ButtonHoverForegroundColor = (Windows.UI.Color)resources["AATextPrimaryColor"];
        buttons.ButtonPressedBackgroundColor = (Windows.UI.Color)resources["AASubtlePressedColor"];
        buttons.ButtonPressedForegroundColor = (Windows.UI.Color)resources["AATextSecondaryColor"];
    }

    /// <summary>
    /// A window DPI of 96 gives a scale of 1.0, and 144 gives 1.5.
    /// </summary>
    private double DpiScale => Windows.Win32.PInvoke.GetDpiForWindow(new(WinRT.Interop.WindowNative.GetWindowHandle(this))) / 96.0;

    /// <summary>
    /// Width and height the frame adds around the client area, never negative.
    /// </summary>
    private SizeInt32 FrameExtra => new(
        Math.Max(0, AppWindow.Size.Width - AppWindow.ClientSize.Width),
        Math.Max(0, AppWindow.Size.Height - AppWindow.ClientSize.Height));

    /// <summary>
    /// Skipped while minimized. For example, at scale 1.5 with a 16×39 frame, the minimum width is
    /// ceil(540) + 16 = 556 and the minimum height is ceil(750) + 39 = 789.
    /// </summary>
    private void ApplyMinimumSize()
    {
        if (_overlapped.State == OverlappedPresenterState.Minimized) return;
        var scale = DpiScale;
        var extra = FrameExtra;
        // The minimums are in effective pixels, so they follow the window's DPI plus its frame.
        _overlapped.PreferredMinimumWidth = (int)Math.Ceiling(MinWidth * scale) + extra.Width;
        _overlapped.PreferredMinimumHeight = (int)Math.Ceiling(MinHeight * scale) + extra.Height;
        _minimumSizeScale = scale;
    }

    // Restored to where it was across launches, falling back to a centered 1280x720 (in effective
    // pixels) when there's no saved placement or it lands off every current display.
    private void RestorePlacement()
    {
        var window = _settings.Current.Window;
        var display = TestDisplay();
        var saved = window.Bounds;
        if (saved != null && IsReachable(saved) &&
            (display == null || DisplayArea.GetFromRect(new RectInt32(saved.X, saved.Y, saved.Width, saved.Height),
                DisplayAreaFallback.Nearest).DisplayId.Value == display.DisplayId.Value))
        {
            AppWindow.MoveAndResize(new RectInt32(saved.X, saved.Y, saved.Width, saved.Height));
        }
        else
        {
            var scale = DpiScale;
            var extra = FrameExtra;
            var work = (display ?? DisplayArea.Primary).WorkArea;
            // 1280x720 in effective (scaled) pixels, so the first run doesn't open absurdly large
            // or small at HiDPI settings.
            var width = Math.Min((int)(1280 * scale) + extra.Width, work.Width);
            var height = Math.Min((int)(720 * scale) + extra.Height, work.Height);
            AppWindow.MoveAndResize(new RectInt32(work.X + (work.Width - width) / 2,
                work.Y + (work.Height - height) / 2, width, height));
        }
        _restoredBounds = CurrentRect();
        if (window.IsMaximized)
            _overlapped.Maximize();
    }

    // The test display option: a number in left-to-right display order, or "secondary" for the
    // first non-primary display.
    private static DisplayArea? TestDisplay()
    {
        // Displays are ordered by their left edge. With three displays, "2" picks the middle one,
        // while "0", "4" or any non-number gives null.
        if (Program.Options.TestDisplay is not { } name) return null;
        var all = DisplayArea.FindAll();
        var displays = Enumerable.Range(0, all.Count)
            .Select(i => all[i])
            .OrderBy(d => d.OuterBounds.X)
            .ToList();
        if (name.Equals("secondary", StringComparison.OrdinalIgnoreCase))
            return displays.FirstOrDefault(d => !d.IsPrimary);
        return int.TryParse(name, out var number) && number is >= 1 && number <= displays.Count
            ? displays[number - 1] : null;
    }

    /// <summary>
    /// The rectangle must touch some display, meet the minimums, overlap the work area by at least
    /// 120 px horizontally, and have its top between 8 px above the work area and 48 px above its
    /// bottom. For example, X = 1850 and width 800 on a 1920-wide area overlaps only 70 px, so it
    /// is rejected.
    /// </summary>
    private static bool IsReachable(WindowRect rect)
    {
        var display = DisplayArea.GetFromRect(new RectInt32(rect.X, rect.Y, rect.Width, rect.Height),
            DisplayAreaFallback.None);
        if (display == null || rect.Width < MinWidth || rect.Height < MinHeight)
            return false;

        var work = display.WorkArea;
        var overlapX = Math.Min(rect.X + rect.Width, work.X + work.Width) - Math.Max(rect.X, work.X);
        return overlapX >= 120 && rect.Y >= work.Y - 8 && rect.Y <= work.Y + work.Height - 48;
    }

    /// <summary>
    /// Outer window position and size in physical pixels.
    /// </summary>
    private WindowRect CurrentRect() =>
        new(AppWindow.Position.X, AppWindow.Position.Y, AppWindow.Size.Width, AppWindow.Size.Height);

    private void OnAppWindowChanged(AppWindow sender, AppWindowChangedEventArgs args)
    {
        // Only a restored window's position and size count as its restore bounds.
        if ((args.DidPositionChange || args.DidSizeChange) &&
            !IsFullScreen && _overlapped.State == OverlappedPresenterState.Restored)
            _restoredBounds = CurrentRect();
        // Presenter or size changes can move the caption buttons, so the inset column is
        // recomputed.
        if (args.DidPresenterChange || args.DidSizeChange)
            UpdateCaptionInset();
    }

    // F11: full screen, remembering a maximized state to return to.
    public void ToggleFullScreen()
    {
        // Leaving full screen switches back to the overlapped presenter and then re-maximizes if
        // the window was maximized before.
        if (IsFullScreen)
        {
            AppWindow.SetPresenter(_overlapped);
            if (_wasMaximizedBeforeFullScreen) _overlapped.Maximize();
        }
        else
        {
            _wasMaximizedBeforeFullScreen = _overlapped.State == OverlappedPresenterState.Maximized;
            AppWindow.SetPresenter(AppWindowPresenterKind.FullScreen);
        }
        UpdateCaptionInset();
    }

    // --ui-audit: resize the window's client area, in effective (scaled) pixels like the initial
    // size above, optionally after bringing it into (or out of) full screen.
    public void ResizeForTest(int width, int height, bool fullScreen)
    {
        if (IsFullScreen && !fullScreen) ToggleFullScreen();
        if (_overlapped.State != OverlappedPresenterState.Restored) _overlapped.Restore();
        var scale = DpiScale;
        AppWindow.ResizeClient(new SizeInt32((int)(width * scale), (int)(height * scale)));
        if (fullScreen && !IsFullScreen) ToggleFullScreen();
    }

    // Sizes the app area (below the title bar) in effective pixels, for the UI audit.
    public async Task ResizeAppAreaAsync(int width, int height, bool fullScreen)
    {
        ResizeForTest(width, height, fullScreen);
        if (fullScreen) return;
        // The client resize settles asynchronously; measure what it produced and correct the rest.
        await Task.Delay(150);
        var scale = DpiScale;
        var dw = (int)Math.Round((width - Root.ActualWidth) * scale);
        var dh = (int)Math.Round((height - Root.ActualHeight) * scale);
        if (Math.Abs(dw) > 1 || Math.Abs(dh) > 1)
        {
            AppWindow.Resize(new SizeInt32(AppWindow.Size.Width + dw, AppWindow.Size.Height + dh));
            await Task.Delay(150);
        }
    }

    // Saves the window's placement and leaves the app.
    private void OnClosed(object sender, WindowEventArgs args)
    {
        // Set first so queued caption and passthrough callbacks bail out. A snapshot from
        // QuitAsync wins over the live state, which may already have changed by the time the
        // window closes.
        _closed = true;
        var (bounds, maximized) = _closingBounds ?? (_restoredBounds,
            IsFullScreen ? _wasMaximizedBeforeFullScreen : _overlapped.State == OverlappedPresenterState.Maximized);
        _settings.Update(s =>
        {
            s.Window.Bounds = bounds;
            s.Window.IsMaximized = maximized;
            if (_shellReady) s.Window.LastPage = _navigation.CurrentKey;
        });
        ShutdownFeedback();
        StopEndSessionWatch();
        _logger.LogInformation("Window closed; placement saved");
        // Close-to-tray keeps the process alive after its windows are closed, so the app has to be
        // left explicitly.
        Application.Current.Exit();
    }

    /// <summary>
    /// Shortcuts are ignored before the shell is ready, except F11. Escape is handled on KeyDown
    /// only when no control has already handled it.
    /// </summary>
    private void RegisterShortcuts()
    {
        void Accel(VirtualKey key, VirtualKeyModifiers modifiers, Action action)
        {
            var accel = new KeyboardAccelerator { Key = key, Modifiers = modifiers };
            accel.Invoked += (_, e) =>
            {
                if (!_shellReady && key != VirtualKey.F11) return;
                e.Handled = true;
                action();
            };
            Root.KeyboardAccelerators.Add(accel);
        }

        Accel(VirtualKey.K, VirtualKeyModifiers.Control, () => OnSearchClick(this, new RoutedEventArgs()));
        Accel(VirtualKey.N, VirtualKeyModifiers.Control | VirtualKeyModifiers.Shift, () => OnBellClick(this, new RoutedEventArgs()));
        Accel((VirtualKey)188, VirtualKeyModifiers.Control, () => NavigateTo("settings"));
        Accel(VirtualKey.Left, VirtualKeyModifiers.Menu, GoBack);
        Accel(VirtualKey.B, VirtualKeyModifiers.Control, TogglePane);
        Accel(VirtualKey.F11, VirtualKeyModifiers.None, ToggleFullScreen);
        // Ctrl+R reloads the plugins, in Developer mode only.
        Accel(VirtualKey.R, VirtualKeyModifiers.Control, () =>
        {
            if (_settings.Current.Advanced.DeveloperMode) _ = _plugins.ReloadAllAsync();
        });

        Root.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnRootKeyDown), handledEventsToo: false);
        // Registered with handledEventsToo, so the mouse back button works even over controls that
        // handle pointer presses.
        Root.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler(OnRootPointerPressed), handledEventsToo: true);
    }

    /// <summary>
    /// One layer per Escape press: the palette first, then the notification center, then the
    /// overlay sidebar, then full screen.
    /// </summary>
    private void OnRootKeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key != VirtualKey.Escape) return;
        if (Palette.IsOpen)
        {
            Palette.Close();
            e.Handled = true;
        }
        else if (IsCenterOpen)
        {
            CloseCenter();
            e.Handled = true;
        }
        else if (IsOverlayPaneOpen)
        {
            NavView.IsPaneOpen = false;
            e.Handled = true;
        }
        else if (IsFullScreen)
        {
            ToggleFullScreen();
            e.Handled = true;
        }
    }

    private void OnRootPointerPressed(object sender, PointerRoutedEventArgs e)
    {
        if (e.GetCurrentPoint(Root).Properties.IsXButton1Pressed)
        {
            GoBack();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Adapts a synchronous action to the Func&lt;Task&gt; the palette expects, returning an
    /// already completed task.
    /// </summary>
    private static Func<Task> Handler(Action action) => () =>
    {
        action();
        return Task.CompletedTask;
    };

    /// <summary>
    /// Walks up the visual tree, starting at the parent and excluding the element itself.
    /// </summary>
    internal static IEnumerable<DependencyObject> Ancestors(DependencyObject element)
    {
        for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            yield return parent;
    }

    /// <summary>
    /// Depth-first and pre-order: each child is yielded before its own descendants.
    /// </summary>
    internal static IEnumerable<DependencyObject> Descendants(DependencyObject root)
    {
        var count = VisualTreeHelper.GetChildrenCount(root);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(root, i);
            yield return child;
            foreach (var descendant in Descendants(child))
                yield return descendant;
        }
    }

    /// <summary>
    /// InitializeComponent must run before any named element is touched. The minimums are applied
    /// before placement is restored. RegisterShortcuts, InitFeedback and InitPlugins come last, in
    /// that order, because InitPlugins passes the _feedback service that InitFeedback resolves.
    /// </summary>
    public MainWindow(ISettingsService settings, IThemeService theme, INavigationService navigation,
        LayoutService layout, ILogger<MainWindow> logger)
    {
        _settings = settings;
        _theme = theme;
        _navigation = navigation;
        _layout = layout;
        _logger = logger;

        InitializeComponent();
        Title = Loc.Get("App_Name");
        AppWindow.SetIcon(IOPath.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.ico"));

        // The content extends under the title bar, and AppTitleBar becomes the drag region.
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(AppTitleBar);
        AppWindow.TitleBar.PreferredHeightOption = TitleBarHeightOption.Tall;
        StyleCaptionButtons();

        _nonClient = InputNonClientPointerSource.GetForWindowId(AppWindow.Id);
        _overlapped = AppWindow.Presenter as OverlappedPresenter ?? OverlappedPresenter.Create();

        ApplyMinimumSize();
        RestorePlacement();

        _theme.AttachWindow(this, Root);
        _theme.DensityChanged += (_, _) => ApplyNavItemHeight();
        _navigation.Attach(ContentFrame);
        _navigation.Navigated += OnNavigated;

        // The scrim and the plugin header follow every IsPaneOpen change, including ones from code.
        NavView.RegisterPropertyChangedCallback(
            NavigationView.IsPaneOpenProperty, (_, _) => UpdatePaneChrome());
        NavView.DisplayModeChanged += (_, _) => UpdatePaneChrome();
        Root.SizeChanged += OnRootSizeChanged;
        Root.Loaded += OnRootLoaded;
        AppTitleBar.LayoutUpdated += (_, _) => UpdatePassthroughRegions();
        AppWindow.Changed += OnAppWindowChanged;
        Closed += OnClosed;
        // Each activation, but not deactivation, queues a focus check so keyboard focus is never
        // left nowhere.
        Activated += (_, e) =>
        {
            if (e.WindowActivationState != WindowActivationState.Deactivated)
                DispatcherQueue.TryEnqueue(EnsureKeyboardFocus);
        };
        RegisterShortcuts();
        InitFeedback();
        InitPlugins();
    }

    /// <summary>
    /// Package paths waiting for ProcessPendingFilesAsync, filled by StartAsync and by redirected
    /// activations.
    /// </summary>
    private readonly Queue<string> _pendingFiles = new();
    private readonly List<KeyboardAccelerator> _pluginAccelerators = [];
    /// <summary>
    /// Runs continuations asynchronously, so StartAsync resumes after OnRootLoaded returns instead
    /// of inside it.
    /// </summary>
    private TaskCompletionSource _rootLoaded = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// A sidebar plugin as offered to the palette and menus: Glyph is the font icon, and IconPath
    /// is optional path data.
    /// </summary>
    public sealed record MenuPlugin(string Id, string Name, string Glyph, string? IconPath);

    /// <summary>
    /// One plugin sidebar entry. Loading adds a progress ring, Problem adds a red dot, and a Badge
    /// above zero shows a count.
    /// </summary>
    private sealed record NavEntry(string Key, string Title, string Glyph, bool Loading, bool Problem,
        int Badge = 0, string? IconPath = null);
}

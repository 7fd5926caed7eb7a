using Microsoft.UI;

using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Pages;

/// <summary>
/// The one page type behind every plugin page. It is navigated with the
/// page's registration key and shows that page's view, a loading skeleton or
/// the failure screen, depending on the plugin runtime's state.
/// </summary>
public sealed partial class PluginHostPage : Page
{
    private readonly PluginHost _host = App.GetService<PluginHost>();
    private readonly ISettingsService _settings = App.GetService<ISettingsService>();

    /// <summary>The registration key this instance was navigated with.</summary>
    private string _key = "";

    private PluginRuntime? _runtime;

    /// <summary>Last state + page shown, so lifecycle events for a sibling
    /// page (or repeats with nothing new) don't rebuild this one's view.</summary>
    private PluginState? _shownState;
    private PluginPage? _shownPage;

    /// <summary>What this instance shows right now: "plugin" | "loading" |
    /// "failed" | "crashed" | "" (nothing).</summary>
    public string ShownKind { get; private set; } = "";

    /// <summary>Navigated is raised once per instance, and only after its view
    /// has been created.</summary>
    private bool _navigatedRaised;

    public PluginHostPage()
    {
        InitializeComponent();
    }

    /// <summary>The plugin's own view, while one is shown.</summary>
    public FrameworkElement? PluginView => Presenter.Content as FrameworkElement;

    /// <summary>Composed header chrome, while one belongs here.</summary>
    public FrameworkElement? HeaderView =>
        HeaderPresenter.Visibility == Visibility.Visible
            ? HeaderPresenter.Content as FrameworkElement
            : null;

    /// <summary>Composed subtitle chrome, while one belongs here.</summary>
    public FrameworkElement? SubtitleView =>
        SubtitlePresenter.Visibility == Visibility.Visible
            ? SubtitlePresenter.Content as FrameworkElement
            : null;

    /// <summary>The page's background, while this plugin's page sets one.</summary>
    public Brush? PageBackground => PageRoot.Background;

    /// <summary>Host body padding — zero when a FullBleed header sits above.</summary>
    public Thickness BodyPadding => Body.Padding;

    /// <summary>The header's settings gear.</summary>
    public Button? GearButton => SettingsButton;

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        _key = e.Parameter as string ?? "";
        _host.Changed += OnHostChanged;
        Refresh();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        // Unsubscribing first keeps a late Changed from refilling the presenters that are cleared
        // next.
        _host.Changed -= OnHostChanged;
        // Clearing the presenters frees the kept page views, so another host page instance can
        // take them without a parent conflict.
        Presenter.Content = null;
        HeaderPresenter.Content = null;
        SubtitlePresenter.Content = null;
    }

    private void OnHostChanged(object? sender, EventArgs e) => Refresh();

    /// <summary>Brings the view in line with the runtime's current state.</summary>
    private void Refresh()
    {
        var page = _host.FindPage(_key);
        // A key naming no registered page (such as the placeholder key) still resolves its plugin
        // through the id part of the key.
        _runtime = page?.Owner ?? _host.Find(PluginKeys.PluginId(_key));
        if (_runtime == null)
        {
            // not resolvable (e.g. the runtime was just unloaded): nothing to show
            return;
        }
        var runtime = _runtime;

        TitleText.Text = page?.Registration.Title ?? runtime.Name;
        AutomationProperties.SetName(Body, TitleText.Text);

        _host.ClearAttention(runtime.Id);

        // Loading is started and not awaited; the resulting state change arrives through Changed
        // and calls Refresh again, which then shows the skeleton or the view.
        if (runtime.State == PluginState.NotLoaded)
            _ = _host.EnsureLoadedAsync(runtime);

        // the plugin's placeholder key once it runs: show its first registered
        // page (preferring one shown in navigation), else its settings page
        if (runtime.State == PluginState.Running && page == null
            && _key == runtime.PlaceholderKey)
        {
            var firstPage = runtime.RegisteredPages.FirstOrDefault(
                r => r.Registration.ShowInNavigation) ?? runtime.RegisteredPages.FirstOrDefault();
            // Navigation is queued rather than done inside Refresh, which may be running inside a
            // host Changed event. With no registered pages it falls back to the plugin's settings
            // page, e.g. placeholder key of plugin "x" goes to Settings("x").
            DispatcherQueue.TryEnqueue(() => ((App)Application.Current).MainWindow?.NavigateTo(
                firstPage?.HostKey ?? PluginKeys.Settings(runtime.Id)));
            return;
        }

        // A repeat of the same state and page is skipped, except while Running, so a running page
        // still gets its header retried and Navigated raised after an earlier chrome failure.
        if (_shownState == runtime.State && _shownPage == page
            && runtime.State != PluginState.Running)
            return;

        _shownState = runtime.State;
        _shownPage = page;
        switch (runtime.State)
        {
            case PluginState.Running when page != null:
                // the view is created on first show and kept by the page
                page.View ??= _host.Guard(runtime, "page " + page.Registration.Key,
                    page.Registration.CreateView);
                if (page.View == null) break;
                if (Presenter.Content != page.View)
                {
                    // content is single PARENT: detach whatever still thinks it
                    // owns this view before claiming it.
                    if (page.View.Parent is ContentPresenter priorHost)
                        priorHost.Content = null;
                    Presenter.Content = page.View;
                }
                // If header or subtitle creation fails, ShownKind stays unchanged and Navigated is
                // not raised, so a later Refresh can retry.
                if (!ShowHeader(runtime, page))
                    break;
                ShownKind = "plugin";
                if (!_navigatedRaised)
                {
                    _navigatedRaised = true;
                    // Raised at most once per instance, and only after the view and its chrome
                    // exist.
                    runtime.Context?.RaiseNavigated(page);
                }
                break;

            // Each refresh in these states builds a new error view; the repeat check above keeps
            // that to once per state change.
            case PluginState.Failed or PluginState.Crashed:
                ResetHeader();
                // Developer mode is read at build time; changing it later only takes effect on the
                // next state change.
                Presenter.Content = new PluginErrorView(runtime,
                    () => _host.ReloadAsync(runtime),
                    () => _host.SetEnabledAsync(runtime, false),
                    () => ((App)Application.Current).MainWindow?.NavigateTo("plugins"),
                    _settings.Current.Advanced.DeveloperMode);
                ShownKind = runtime.State == PluginState.Crashed ? "crashed" : "failed";
                break;

            case PluginState.NotLoaded or PluginState.Loading:
                ResetHeader();
                Presenter.Content = SkeletonBlock.PageSkeleton();
                ShownKind = "loading";
                break;

            default: // Disabled / Paused, or Running without a page
                ResetHeader();
                Presenter.Content = null;
                ShownKind = "";
                break;
        }
    }

    /// <summary>Shows the page's composed chrome in the host frame: header and
    /// subtitle views, the page background and the body padding.
    /// False when chrome creation threw (already described by the guard), in
    /// which case the caller leaves the page without marking it shown.</summary>
    private bool ShowHeader(PluginRuntime runtime, PluginPage page)
    {
        var reg = page.Registration;
        if (reg.CreateHeaderView != null && page.HeaderView == null)
        {
            // A failed header stays null, so the next Refresh tries to create it again.
            page.HeaderView = _host.Guard(runtime, "page " + reg.Key + " header",
                reg.CreateHeaderView);
            // the guard has already described the failure
            if (page.HeaderView == null) return false;
        }
        if (reg.CreateSubtitleView != null && page.SubtitleView == null)
        {
            page.SubtitleView = _host.Guard(runtime, "page " + reg.Key + " subtitle",
                reg.CreateSubtitleView);
            if (page.SubtitleView == null) return false;
        }
        Place(HeaderPresenter, page.HeaderView);
        Place(SubtitlePresenter, page.SubtitleView);
        // Background is rebuilt on each show, so a page without one clears any color left by the
        // previous page.
        PageRoot.Background = reg.Background is { } c ? new SolidColorBrush(c) : null;
        // FullBleed drops the body's padding
        PageLayout.SetPadding(Body, reg.FullBleed ? PagePadding.None : PagePadding.Body);
        return true;
    }

    private static void Place(ContentPresenter presenter, FrameworkElement? view)
    {
        // single-parent: take the element out of whatever host holds it first
        if (presenter.Content != view)
        {
            // The same single-parent release as for the body view, also used when clearing, where
            // view is null and nothing is released.
            if (view?.Parent is ContentPresenter formerHost)
                formerHost.Content = null;
            presenter.Content = view;
        }
        // collapsed while there is nothing to show
        presenter.Visibility = view == null ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Back to the ordinary page: no chrome at all, so a stale band
    /// or background never outlives its plugin.</summary>
    private void ResetHeader()
    {
        Place(HeaderPresenter, null);
        Place(SubtitlePresenter, null);
        PageRoot.Background = null;
        // Restores the padding a FullBleed page may have removed.
        PageLayout.SetPadding(Body, PagePadding.Body);
    }

    // The header's settings gear: opens this plugin's settings page.
    private void OnSettingsClick(object sender, RoutedEventArgs e)
    {
        if (_runtime != null)
            ((App)Application.Current).MainWindow?.NavigateTo(PluginKeys.Settings(_runtime.Id));
    }
}

/*
 * Starts the WinUI application. The constructor sets up a daily rolling Serilog file log and
 * builds a dependency-injection container. It also applies any pending backup restore and the
 * startup language, then hooks plugin resource loading and the global exception handlers around
 * InitializeComponent. OnLaunched initializes theme and notifications, resolves the main window
 * and starts it asynchronously, and listens for activations redirected from later launches. Plugin
 * XAML metadata providers are appended to a list reached through reflection, and exceptions go
 * first to PluginHost.TryContain, so only uncontained ones are logged.
 */
using System.Runtime.Loader;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Backup;
using ArtistAssistant.Core.Notifications;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.App.Pages;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.App.Services.Upgrade;
using ArtistAssistant.App.Services.Updates;
using H.NotifyIcon;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Windows.AppLifecycle;
using Serilog;
using Windows.ApplicationModel.Activation;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace ArtistAssistant.App;

public partial class App : Application, IXamlMetadataProvider
{
    private readonly ServiceProvider _services;
    private readonly ILogger _logger;
    /// <summary>
    /// Null until OnLaunched resolves it; a redirected activation arriving earlier is dropped by
    /// the null-conditional in OnRedirectedActivation.
    /// </summary>
    private MainWindow? _window;

    /// <summary>
    /// Throws InvalidOperationException when the reflected list can't be reached, so callers should
    /// check CanRegisterPluginMetadata first.
    /// </summary>
    internal void AddPluginMetadataProvider(IXamlMetadataProvider provider)
        => PluginMetadataProviders()
           .Add(provider);

    /// <summary>
    /// Probes the reflection path without adding anything; only InvalidOperationException is
    /// caught, so any other reflection failure still propagates.
    /// </summary>
    internal bool CanRegisterPluginMetadata()
    {
        try
        {
            PluginMetadataProviders();
            return true;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }

    /// <summary>
    /// Walks three instance properties, public or non-public: _AppProvider on App, Provider on that
    /// object, then OtherProviders, which must be a List&lt;IXamlMetadataProvider&gt;. A missing
    /// property, null value or wrong type at any step throws InvalidOperationException. The list
    /// returned is the object held by that property, so Add changes it in place.
    /// </summary>
    private List<IXamlMetadataProvider> PluginMetadataProviders()
    {
        var appProvider = typeof(App).GetProperty("_AppProvider",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                ?.GetValue(this)
            ?? throw new InvalidOperationException("Generated App._AppProvider not found");
        var provider = appProvider.GetType().GetProperty("Provider",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                ?.GetValue(appProvider)
            ?? throw new InvalidOperationException("Generated XamlMetaDataProvider.Provider not found");
        return provider.GetType().GetProperty("OtherProviders",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                ?.GetValue(provider)
                as List<IXamlMetadataProvider>
            ?? throw new InvalidOperationException("Generated XamlTypeInfoProvider.OtherProviders not found");
    }

    public App()
    {
        var options = Program.Options;
        var paths = Program.Paths;
        // The rolling sink inserts the day's date after "app-" and keeps seven files; shared: true
        // lets more than one process write the same file.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .WriteTo.File(
                Path.Combine(paths.LogsFolder, "app-.log"),
                shared: true,
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 7)
            .CreateLogger();

        _services = ConfigureServices(paths, options);
        // The static is assigned before InitializeComponent, so code running during construction
        // can already call GetService.
        Services = _services;
        _logger = _services.GetRequiredService<ILogger<App>>();
        _logger.LogInformation("Artist Assistant {Version} starting", AppInfo.Version);
        // Runs before ISettingsService is first resolved on the next line, so the settings
        // singleton is built after any restore.
        BackupArchive.ApplyPendingRestore(paths, _services.GetRequiredService<ILoggerFactory>().CreateLogger("Backup"));
        AppLanguage.Apply(_services.GetRequiredService<ISettingsService>().Current.Startup.Language, _logger);

        // Plugin .xbf bytes route through the app's own resource packages.
        var bridgeLogger = _services.GetRequiredService<ILoggerFactory>().CreateLogger("PluginResources");
        // Each request gets a fresh bridge from PluginResourceBridge.Create, all sharing one
        // logger.
        ResourceManagerRequested += (_, e) => e.CustomResourceManager = PluginResourceBridge.Create(bridgeLogger);

        InitializeComponent();
        UnhandledException += OnUnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        // A failed probe doesn't stop startup; it is only logged as critical.
        if (!CanRegisterPluginMetadata())
            _logger.LogCritical("Plugin XAML metadata hook unavailable: plugins with XAML types won't load");
    }

    /// <summary>
    /// Assigned in the constructor; reading it before an App exists yields null despite the null!
    /// initializer.
    /// </summary>
    public static IServiceProvider Services { get; private set; } = null!;

    /// <summary>
    /// Throws when T isn't registered in the container.
    /// </summary>
    public static T GetService<T>() where T : notnull => Services.GetRequiredService<T>();

    public MainWindow? MainWindow => _window;

    protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
    {
        _services.GetRequiredService<IThemeService>().Initialize();
        var notifications = _services.GetRequiredService<IWindowsNotifications>();
        notifications.Register();
        // Resolved only so the singleton gets constructed; the returned instance isn't needed
        // here.
        _ = _services.GetRequiredService<StartWithWindows>();
        // CLI can keep bundled plugins away from a user-chosen folder; the
        // real catalog must never be touched.
        _services.GetRequiredService<PluginHost>().SeedBundled = !Program.Options.NoBundledPlugins;
        _window = _services.GetRequiredService<MainWindow>();
        // Subscribed after _window is assigned, so later redirected activations find a window.
        AppInstance.GetCurrent().Activated += OnRedirectedActivation;
        // Fire-and-forget with a guard so a startup failure shows instead of
        // dying silently with the main window still collapsed.
        _ = StartWindowAsync(_window, Program.Options);
        // Toast/tray clicks can arrive as a file activation, too (no-op for an
        // ordinary launch.)
        notifications.HandleLaunchActivation();
    }

    private async Task StartWindowAsync(MainWindow window, StartupOptions options)
    {
        try
        {
            // The window is shown unless the minimized option was given; files from the command
            // line are passed through.
            await window.StartAsync(!options.Minimized, options.Files);
        }
        catch (Exception e)
        {
            _logger.LogCritical(e, "Startup sequence failed");
            // Called so a failure doesn't leave the window collapsed with nothing visible.
            window.RecoverFromFailedStartup();
        }
    }

    // A second launch was redirected here: hand its arguments to the window.
    private void OnRedirectedActivation(object? sender, AppActivationArguments e)
    {
        // Activations that aren't launches yield an empty string, and a null Arguments becomes ""
        // on the next line, so SplitCommandLine always gets a string.
        var arguments = e.Data is ILaunchActivatedEventArgs launch ? launch.Arguments : "";
        var args = SingleInstance.SplitCommandLine(arguments ?? "");
        // TryEnqueue moves the call onto the window's dispatcher thread; if enqueuing fails the
        // arguments are silently lost.
        _window?.DispatcherQueue.TryEnqueue(() => _window.OnRedirectedActivation(args));
    }

    private static ServiceProvider ConfigureServices(AppPaths paths, StartupOptions options)
    {
        var services = new ServiceCollection();
        services.AddLogging(b => b.AddSerilog(dispose: true));

        services.AddSingleton(paths);
        services.AddSingleton(options);
        // Registered through a factory because the constructor needs the settings file path as
        // well as a logger.
        services.AddSingleton(provider => new SettingsStore(paths.SettingsFile, provider.GetRequiredService<ILogger<SettingsStore>>()));
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSingleton<IMotion, Motion>();
        services.AddSingleton<LayoutService>();
        services.AddSingleton<IThemeService, ThemeService>();
        services.AddSingleton<INavigationService, NavigationService>();
        services.AddSingleton<ILauncher, Launcher>();
        services.AddSingleton(provider => new NotificationStore(paths.NotificationsFile, provider.GetRequiredService<ILogger<NotificationStore>>()));
        services.AddSingleton<IWindowsNotifications, WindowsNotifications>();
        services.AddSingleton<ISoundPlayer, SoundPlayer>();
        services.AddSingleton<BadgeService>();
        services.AddSingleton<TrayService>();
        services.AddSingleton<TaskbarOverlay>();
        services.AddSingleton<FeedbackService>();
        // The interface maps to the concrete singleton, so both names resolve the same instance
        // rather than two.
        services.AddSingleton<IFeedbackService>(provider => provider.GetRequiredService<FeedbackService>());

        services.AddSingleton(provider =>
        {
            // The setting is read once, when the catalog is first resolved; a null or empty folder
            // falls back to paths.PluginsFolder, and later setting changes don't move an existing
            // catalog.
            var folder = provider.GetRequiredService<ISettingsService>().Current.Plugins.Folder;
            return new PluginCatalog(string.IsNullOrEmpty(folder) ? paths.PluginsFolder : folder,
                provider.GetRequiredService<ILogger<PluginCatalog>>());
        });
        services.AddSingleton<PluginHost>();
        services.AddSingleton<StartWithWindows>();
        // The beta flag is passed as a delegate, so the current setting is read each time the
        // backend invokes it; a feed from the command line overrides the built-in URL.
        services.AddSingleton(provider => CreateUpdateBackend(options, provider.GetRequiredService<ISettingsService>()));
        services.AddSingleton<UpdateService>();
        services.AddSingleton<BackupService>();
        services.AddSingleton<InstallFlow>();
        services.AddSingleton<StoreService>();
        services.AddSingleton<UpgradeService>();

        services.AddSingleton<MainWindow>();
        services.AddSingleton<IAppWindow>(provider => provider.GetRequiredService<MainWindow>());
        // Lazy defers resolving MainWindow until Value is first read, so a service can take the
        // window as a dependency without building it at construction.
        services.AddSingleton(provider => new Lazy<IAppWindow>(provider.GetRequiredService<IAppWindow>));

        // Transient, so each resolution, such as each navigation, gets a new view model.
        services.AddTransient<HomeViewModel>();
        services.AddTransient<PluginManagerViewModel>();
        services.AddTransient<SettingsViewModel>();

        return services.BuildServiceProvider();
    }

    private static IUpdateBackend CreateUpdateBackend(StartupOptions options, ISettingsService settings)
        => new VelopackBackend(options.UpdateFeed ?? AppInfo.UpdateFeedUrl,
            () => settings.Current.Updates.Beta);

    private void OnUnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
        // A contained plugin exception is marked handled so the app keeps running; otherwise
        // Handled stays false after logging.
        if (_services.GetRequiredService<PluginHost>().TryContain(e.Exception))
        {
            e.Handled = true;
            return;
        }
        _logger.LogCritical(e.Exception, "Unhandled exception: {Message}", e.Message);
        // Flushes buffered log events, since the process may end right after an unhandled
        // exception.
        Log.CloseAndFlush();
    }

    private void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        if (_services.GetRequiredService<PluginHost>().TryContain(e.Exception))
        {
            e.SetObserved();
            return;
        }
        // Logged at Error rather than Critical and not marked observed.
        _logger.LogError(e.Exception, "Unobserved task exception");
    }
}

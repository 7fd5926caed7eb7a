using System.IO;
using System.IO.Compression;
using System.Reflection;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// Runs every installed plugin. A plugin that throws is logged, marked crashed,
/// and left alone; the main window never knows it happened.
/// </summary>
public sealed partial class PluginHost
{
    private readonly PluginCatalog _catalog;
    private readonly ISettingsService _settings;
    private readonly FeedbackService _feedback;
    private readonly BadgeService _badges;
    private readonly ILogger<PluginHost> _logger;

    private PluginServices? _services;
    private DispatcherQueue? _dispatcher;
    private bool _changePending;
    private IDisposable? _restartBanner;
    private readonly List<PluginRuntime> _runtimes = [];
    private readonly HashSet<string> _activating = [];
    private readonly HashSet<string> _bundledIds = new(StringComparer.OrdinalIgnoreCase);

    public PluginHost(PluginCatalog catalog, ISettingsService settings, FeedbackService feedback,
        BadgeService badges, ILogger<PluginHost> logger)
    {
        _catalog = catalog;
        _settings = settings;
        _feedback = feedback;
        _badges = badges;
        _logger = logger;
        // Runs before the Changed subscriptions below are attached, so Trusted is set before any
        // handler can fire; an unreadable file yields an empty list rather than a throw.
        Trusted = LoadTrustedPublishers();

        // A catalog change may have swapped the record objects, so runtimes are re-pointed at the
        // live ones before listeners hear about it.
        _catalog.Changed += (_, _) => { SyncFromCatalog(); };
        _settings.Changed += OnSettingsChanged;
        // The feedback service asks per plugin id; an unknown or removed id, notifications
        // switched off, or a revoked "notifications" permission all mean no.
        _feedback.PluginNotificationsAllowed = id =>
        {
            var p = Find(id);
            return p is not null && p.Installed.State.NotificationsEnabled && p.Installed.IsGranted("notifications");
        };
    }

    public IReadOnlyList<TrustedPublisher> Trusted { get; }
    public PluginCatalog Catalog => _catalog;

    /// <summary>The SDK version plugins are checked against.</summary>
    public string HostSdkVersion => "1.8";

    public bool SeedBundled { get; set; } = true;
    public bool SafeMode => _settings.Current.Plugins.SafeMode;
    public bool Started { get; private set; }

    /// <summary>
    /// Runtimes are never taken out of the list on uninstall, only flagged as removed, so every
    /// public view filters them here.
    /// </summary>
    public IReadOnlyList<PluginRuntime> Plugins => _runtimes.Where(r => !r.IsRemoved).ToList();

    /// <summary>Raised on the UI thread whenever anything about the plugin set changes.</summary>
    public event EventHandler? Changed;

    public PluginRuntime? Find(string id) =>
        id is null ? null : _runtimes.FirstOrDefault(r => r.Id == id && !r.IsRemoved);

    /// <summary>The plugin page for a navigation key, if a running plugin registered it.</summary>
    public PluginPage? FindPage(string hostKey) =>
        Plugins.SelectMany(p => p.Pages).FirstOrDefault(p => p.HostKey == hostKey);

    /// <summary>
    /// Crashed plugins keep their widgets so each can show its reload surface; commands are offered
    /// only while the plugin is running.
    /// </summary>
    public IEnumerable<PluginWidget> Widgets =>
        Plugins.Where(p => p.State is PluginState.Running or PluginState.Crashed).SelectMany(p => p.Widgets);

    public IEnumerable<PluginCommand> Commands =>
        Plugins.Where(p => p.State == PluginState.Running).SelectMany(p => p.Commands);

    /// <summary>Hands the host the window it needs, and lets it touch the UI.</summary>
    internal void AttachWindow(PluginServices services, DispatcherQueue dispatcher)
    {
        _services = services;
        _dispatcher = dispatcher;
    }

    // ---- startup ----

    public async Task StartAsync(IProgress<(int Done, int Total)>? progress = null)
    {
        // Set before the first await, so a second call made while startup is still running returns
        // at once instead of loading twice.
        if (Started) return;
        Started = true;

        // An unreadable plugin folder is logged and startup carries on with whatever the catalog
        // holds, so the app still opens.
        try { _catalog.Load(); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogError(ex, "Can't read the plugin folder {Folder}", _catalog.Folder);
        }

        await SeedBundledAsync();

        // Plugins marked for removal get no runtime at all, which is what makes a pending
        // uninstall vanish on the next launch.
        foreach (var installed in _catalog.Plugins.Where(p => !p.State.PendingRemoval))
        {
            _runtimes.Add(new PluginRuntime(installed));
        }

        var enabled = Plugins.Where(p => p.IsEnabled).ToList();
        if (SafeMode)
        {
            // Safe mode loads no plugin code at all; the plugins only show as Paused so the user
            // can see what was held back.
            foreach (var p in enabled) p.State = PluginState.Paused;
            _logger.LogInformation("Safe mode — skipping {Count} plugins", enabled.Count);
        }
        else if (!_settings.Current.Plugins.LoadOnStartup)
        {
            // Manual loading: enabled plugins are dormant until summoned from
            // their tile (EnsureLoadedAsync). Nothing says "paused" — that's what safe mode
            // means; this is the quiet default.
            foreach (var p in enabled) p.State = PluginState.NotLoaded;
        }
        else
        {
            foreach (var p in enabled) p.State = PluginState.NotLoaded;
            var done = 0;
            foreach (var p in enabled)
            {
                // An earlier activation may already have started this plugin as a dependency, so
                // only plugins still NotLoaded are activated here.
                if (p.State == PluginState.NotLoaded) await ActivateAsync(p);
                // Progress counts every enabled plugin, including skipped ones, so Done always
                // ends equal to Total.
                progress?.Report((++done, enabled.Count));
            }
        }

        _logger.LogInformation("Plugins: {Summary}", string.Join(", ", Plugins.Select(p => $"{p.Id} {p.State}")));

        UpdateBadges();
        RaiseChanged();
    }

    /// <summary>The installer copies our bundled plugins here.</summary>
    public static string BundledFolder => Path.Combine(AppContext.BaseDirectory, "BundledPlugins");

    /// <summary>True for plugins that shipped with the app (not user-downloaded ones).</summary>
    public bool IsBundled(string id) => _bundledIds.Contains(id);

    /// <summary>
    /// Installs each plugin laid out under <see cref="BundledFolder"/> once: not while it is installed, nor after the
    /// user uninstalled it (DeclinedBundled). Every bundled id is remembered for <see cref="IsBundled"/>.
    /// </summary>
    private async Task SeedBundledAsync()
    {
        if (!Directory.Exists(BundledFolder)) return;

        foreach (var folder in Directory.EnumerateDirectories(BundledFolder))
        {
            var package = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + InstallFlow.FileExtension);
            try
            {
                var manifest = ManifestReader.Parse(File.ReadAllText(Path.Combine(folder, PluginPackageReader.ManifestFileName)));
                _bundledIds.Add(manifest.Id);
                if (!SeedBundled || _catalog.Find(manifest.Id) is not null || _settings.Current.Plugins.DeclinedBundled.Contains(manifest.Id))
                    continue;

                // The catalog installs packages, so the laid-out folder goes in as one and gets the same checks.
                ZipFile.CreateFromDirectory(folder, package);
                await _catalog.InstallAsync(_catalog.Plan(PluginPackageReader.Read(package, Trusted, HostSdkVersion)), false);
                _logger.LogInformation("Bundled plugin {Id} {Version} installed", manifest.Id, manifest.Version);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ManifestException or PackageException)
            {
                _logger.LogError(ex, "Bundled plugin in {Folder} can't be installed", folder);
            }
            finally
            {
                File.Delete(package);
            }
        }
    }

    // ---- activation ----

    /// <summary>
    /// Loads the plugin's code, hands it a context, calls <c>ActivateAsync</c>. A plugin
    /// that can't load or start is marked failed.
    /// </summary>
    public async Task ActivateAsync(PluginRuntime p)
    {
        // Adding to _activating doubles as the re-entrancy check: a dependency cycle or a second
        // concurrent call for the same id returns here instead of recursing.
        if (p.IsRemoved || p.State is not (PluginState.NotLoaded or PluginState.Off) || !_activating.Add(p.Id))
        {
            return;
        }

        try
        {
            if (SafeMode)
            {
                p.State = PluginState.Paused;
                return;
            }

            // Clears the previous attempt's failure, so a retry that succeeds does not keep
            // showing the old reason.
            p.Error = null;
            p.FailureReason = null;

            if (p.Installed.Problem is { } problem)
            {
                Fail(p, Loc.Get("Plugin_Reason_Damaged"), new InvalidDataException(problem));
                return;
            }

            if (!SdkCompatibility.IsCompatible(p.Manifest.SdkVersion, HostSdkVersion))
            {
                Fail(p, Loc.Get("Plugin_Reason_NeedsNewerApp"), null);
                return;
            }

            foreach (var dependency in p.Manifest.Dependencies)
            {
                // The return value is ignored, so a dependency with no readable minimum is checked
                // against whatever default TryGetMinimum leaves in needed.
                dependency.TryGetMinimum(out var needed);
                var other = Find(dependency.Id);
                // Without parentheses this reads as (enabled and NotLoaded) or Paused, so a Paused
                // dependency is retried even when it is disabled; ActivateAsync then returns early
                // for Paused anyway.
                if (other is not null && other.IsEnabled && other.State is PluginState.NotLoaded or PluginState.Paused)
                {
                    // Only when it's asking to: a dependency nobody has enabled
                    // isn't summoned here.
                    await ActivateAsync(other);
                }

                // Checks the version that is actually loaded, not the one on disk, because an
                // update waiting for a restart still runs the old code.
                if (other is null || other.State != PluginState.Running
                    || !SemVersion.TryParse(other.LoadedVersion ?? other.Manifest.Version, out var have)
                    || have < needed)
                {
                    Fail(p, Loc.Format("Plugin_Reason_MissingDependency", other?.Name ?? dependency.Id, needed.ToString()), null);
                    return;
                }
            }

            p.State = PluginState.Loading;
            RaiseChanged();

            // Code is loaded once per load context; a reload keeps the same instance, so an update
            // on disk only takes effect after a restart.
            if (!p.IsCodeLoaded)
            {
                try
                {
                    LoadCode(p);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Plugin {Id} can't be loaded", p.Id);
                    Fail(p, Loc.Get("Plugin_Reason_Damaged"), ex);
                    return;
                }
            }

            // Activation needs AttachWindow to have run first; without it this throws outside the
            // try blocks, and only the finally below runs.
            var context = new PluginContext(p, this, _services ?? throw new InvalidOperationException("Plugin host has no window yet."));
            p.Context = context;

            try
            {
                await p.Instance!.ActivateAsync(context, default);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Plugin {Id} failed in ActivateAsync", p.Id);
                // Anything the plugin registered before it threw is dropped, so a failed plugin
                // leaves no pages, widgets or commands behind.
                ClearRegistrations(p);
                Fail(p, Loc.Get("Plugin_Reason_StartFailed"), ex);
                return;
            }

            // While ActivateAsync was awaited, the plugin may have crashed, failed or been
            // deactivated; Running is set only if nothing changed the state.
            if (p.State != PluginState.Loading)
            {
                return;
            }

            p.State = PluginState.Running;
            _logger.LogInformation("Plugin {Id} {Version} running: {Pages} pages, {Widgets} widgets, {Commands} commands",
                p.Id, p.LoadedVersion, p.Pages.Count, p.Widgets.Count, p.Commands.Count);
        }
        finally
        {
            // Always runs, including on the early returns above, so the id can never stay stuck in
            // _activating and block later activations.
            _activating.Remove(p.Id);
            UpdateBadges();
            RaiseChanged();
        }
    }

    /// <summary>
    /// Reads the entry assembly into a collectible context and creates the plugin object.
    /// Every local assembly's IXamlMetadataProvider — including the plugin's own — joins
    /// the app's resource chain, and the plugin's resources are registered with
    /// <see cref="PluginResourceBridge"/>.
    /// </summary>
    private void LoadCode(PluginRuntime p)
    {
        var file = p.Installed.EntryAssemblyPath;
        if (!File.Exists(file))
        {
            throw new FileNotFoundException("Entry assembly missing", file);
        }

        var context = new PluginLoadContext(p.Id, file, _logger);
        var assembly = context.LoadFromAssemblyPath(file);

        // Registered before the types are read, so the plugin's resources resolve even if some of
        // its types fail to load.
        PluginResourceBridge.Register(assembly.GetName().Name!, Path.GetDirectoryName(file)!);

        Type[] types;
        try { types = assembly.GetTypes(); }
        catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t is not null).ToArray()!; }

        // A plugin's XAML lives in its own library, so the app resolves it through that
        // library's metadata provider.
        var app = (App)Microsoft.UI.Xaml.Application.Current;
        foreach (var type in types.Where(t => typeof(Microsoft.UI.Xaml.Markup.IXamlMetadataProvider).IsAssignableFrom(t)
                                              && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) is not null))
        {
            // Every provider is created with its parameterless constructor; a constructor that
            // throws aborts the load and marks the plugin damaged.
            app.AddPluginMetadataProvider((Microsoft.UI.Xaml.Markup.IXamlMetadataProvider)Activator.CreateInstance(type)!);
        }

        var entryType = assembly.GetType(p.Manifest.Entry.Type)
                        ?? throw new TypeLoadException(p.Manifest.Entry.Type + " not found in " + assembly.GetName().Name);

        if (!typeof(IPlugin).IsAssignableFrom(entryType))
        {
            throw new TypeLoadException(entryType.FullName + " doesn't implement IPlugin");
        }

        p.Instance = (IPlugin)Activator.CreateInstance(entryType)!;
        p.LoadContext = context;
        p.Assembly = assembly;
        // Recorded only after the instance is created, so LoadedVersion always names code that
        // really loaded.
        p.LoadedVersion = p.Manifest.Version;
    }
}

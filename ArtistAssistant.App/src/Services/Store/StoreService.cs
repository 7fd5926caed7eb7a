using CommunityToolkit.Mvvm.ComponentModel;
using H.NotifyIcon;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Windows.AppLifecycle;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;
using System.Text.Json.Serialization;
using Velopack;
using WinRT.Interop;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.Windows.ApplicationModel.Resources;
using System.Collections.Frozen;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using Velopack.Sources;
using Microsoft.UI.Xaml.Media.Imaging;
using CommunityToolkit.WinUI.Controls;
using Serilog;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.Json;
using FileAccess = System.IO.FileAccess;
using FileMode = System.IO.FileMode;

namespace ArtistAssistant.App.Services.Store;

/// <summary>
/// <see cref="PluginHost"/> with a catalog behind it: what the user can get, what they have, what the next update brings, and
/// turning plugins on and off. Pages bind to this and subscribe to <see cref="Changed"/>; the store page, the Switch sources
/// and the update check toast all read the same state, so a plugin that's updated here is updated everywhere.
/// </summary>
public sealed class StoreService
{
    private static readonly TimeSpan BackgroundInterval = TimeSpan.FromDays(1);
    private static readonly TimeSpan BackgroundDelay = TimeSpan.FromMinutes(2);

    private readonly PluginHost _host;
    private readonly InstallFlow _install;
    private readonly FeedbackService _feedback;
    private readonly ISettingsService _settings;
    private readonly Lazy<IAppWindow> _window;
    private readonly ILogger<StoreService> _logger;
    private readonly Dictionary<string, StoreOperation> _operations = [];
    private readonly SemaphoreSlim _installGate = new(1, 1);
    private DispatcherQueueTimer? _timer;
    private Task<CatalogResult>? _refreshing;

    public StoreService(PluginHost host, InstallFlow install, FeedbackService feedback, ISettingsService settings,
        AppPaths paths, StartupOptions options, Lazy<IAppWindow> window, ILogger<StoreService> logger)
    {
        _host = host;
        _install = install;
        _feedback = feedback;
        _settings = settings;
        _window = window;
        _logger = logger;
        Client = new StoreClient(options.StoreCatalog ?? AppInfo.StoreCatalogUrl, paths.StoreFolder, null, logger)
        {
            Simulation = options.StoreSimulation switch
            {
                "offline" => StoreSimulation.Offline,
                "timeout" => StoreSimulation.NotResponding,
                "404" => StoreSimulation.NotFound,
                _ => StoreSimulation.None,
            },
        };
        Downloader = new PluginDownloader(Path.Combine(paths.StoreFolder, "downloads"), Client.Http, host.Trusted,
            host.HostSdkVersion, logger) { SimulateNetworkFailure = options.StoreSimulation == "download" };
        logger.LogInformation("Plugin store: {Url}", Client.CatalogUrl?.AbsoluteUri ?? "(none in this build)");
        // Any change in the plugin host is passed on, so pages listening to Changed also see
        // enable, disable and removal.
        host.Changed += (_, _) => Raise();
    }

    public StoreClient Client { get; }
    public PluginDownloader Downloader { get; }

    /// <summary>The catalog the store last fetched, or the cached one. Null until either fills it.</summary>
    public CatalogResult? Current { get; private set; }

    public bool IsRefreshing => _refreshing is { IsCompleted: false };

    /// <summary>Which update "Update all" is on and how many it has; null while it isn't running.</summary>
    public (int Done, int Total)? UpdateAllProgress { get; private set; }

    public event EventHandler? Changed;

    public static SemVersion AppVersion { get; } = ((Func<SemVersion>)(() =>
    {
        // An unreadable app version falls back to 6.0.0 so compatibility checks still have a
        // release to compare against.
        if (!SemVersion.TryParse(AppInfo.Version, out var v)) return new SemVersion(6, 0, 0);
        // Compatibility is measured against the release itself, so the pre-release part is dropped.
        return v with { Prerelease = null };
    }))();

    /// <summary>
    /// Refreshes the catalog. Concurrent calls share one request.
    /// </summary>
    public Task<CatalogResult> RefreshAsync(bool force)
    {
        // A refresh still in flight is handed back as is, so a forced refresh that arrives during
        // a non-forced one gets the non-forced result rather than starting a second request.
        if (_refreshing is { IsCompleted: false } task) return task;
        // The finished task stays in the field, which is how IsRefreshing turns false without any
        // extra bookkeeping.
        return _refreshing = RunRefreshAsync(force);
    }

    private async Task<CatalogResult> RunRefreshAsync(bool force)
    {
        // The first Raise lets pages show the refreshing state, since _refreshing is already set
        // by the time it runs.
        Raise();
        var result = await Client.GetCatalogAsync(force, CancellationToken.None);
        Current = result;
        Raise();
        return result;
    }

    /// <summary>What the catalog says about one plugin, or null when it isn't in the store (or there is no catalog yet).</summary>
    public StoreEntry? Find(string id) =>
        Current?.Catalog?.Plugins.FirstOrDefault(p => p.Id == id);

    /// <summary>Where a plugin the device already has stands. Null when it isn't installed or its version can't be read.</summary>
    public InstalledInfo? InstalledInfoOf(string id)
    {
        var plugin = _host.Find(id);
        // The loaded version comes first because a plugin waiting for a restart still runs its old
        // version; the installed state then already names the new one.
        if (plugin is null || plugin.IsRemoved || !SemVersion.TryParse(plugin.LoadedVersion ?? plugin.Installed.State.Version, out var version)) return null;
        return new InstalledInfo(plugin.Id, version, plugin.IsEnabled, plugin.Installed.State.SignedBy,
            plugin.Installed.State.Source == "store",
            plugin.RestartPending && SemVersion.TryParse(plugin.Installed.State.Version, out var pending) ? pending : null);
    }

    public StorePluginState StateOf(StoreEntry entry) => StoreStatus.Resolve(entry, InstalledInfoOf(entry.Id), AppVersion);

    /// <summary>Where an installed plugin came from, as judged against the catalog.</summary>
    public InstalledSource SourceOf(PluginRuntime plugin)
    {
        var info = InstalledInfoOf(plugin.Id);
        return info is null ? InstalledSource.Unknown : StoreStatus.Source(Find(plugin.Id), info);
    }

    /// <summary>Store plugins with a newer version than what's installed: what the toast and the background check both describe.</summary>
    public IReadOnlyList<StoreEntry> Updates => Current?.Catalog is null ? [] :
        [.. Current.Catalog.Plugins.Where(e => StateOf(e) == StorePluginState.UpdateAvailable)];

    public StoreOperation? OperationOf(string id) => _operations.GetValueOrDefault(id);

    public bool IsOffline => Current?.Outcome is CatalogOutcome.CachedOffline or CatalogOutcome.Offline;

    /// <summary>Plugins on this device that didn't come from the store. Empty while there is no catalog.</summary>
    public IReadOnlyList<PluginRuntime> NotInStore => Current?.Catalog is null ? [] :
        [.. _host.Plugins.Where(p => !p.IsRemoved && SourceOf(p) != InstalledSource.Store)];

    /// <summary>The page key that opens a plugin's own window, or null when there isn't one.</summary>
    public string? PageKeyOf(string id)
    {
        var plugin = _host.Find(id);
        if (plugin is null || plugin.IsRemoved) return null;
        // The page shown in navigation, else the first page, else the placeholder.
        return plugin.RegisteredPages.FirstOrDefault(p => p.Registration.ShowInNavigation)?.HostKey
            ?? plugin.RegisteredPages.FirstOrDefault()?.HostKey ?? plugin.PlaceholderKey;
    }

    public void Open(string id)
    {
        var key = PageKeyOf(id);
        if (key is not null) _window.Value.NavigateTo(key);
    }

    public async Task TurnOnAsync(string id)
    {
        // Only an installed, not removed and currently disabled plugin is turned on; anything else
        // returns without a toast.
        if (_host.Find(id) is not { IsRemoved: false, IsEnabled: false } plugin) return;
        await _host.SetEnabledAsync(plugin, true);
        _feedback.Toast(Severity.Success, Loc.Format("Store_TurnedOn", plugin.Name));
    }

    /// <summary>
    /// Looks for updates and says whether there are any; when the store couldn't be read, the plugins page opens on its browse view.
    /// </summary>
    public async Task CheckForUpdatesAsync()
    {
        var result = await RefreshAsync(true);
        // A catalog whose format is too new still counts as read, so the toast answers from what
        // is known.
        if (result.Outcome is not (CatalogOutcome.Fresh or CatalogOutcome.NoStoreForVersion))
        {
            ShowView("browse");
            return;
        }
        var updates = Updates;
        if (updates.Count == 0) _feedback.Toast(Severity.Info, Loc.Get("Store_UpToDate"));
        else _feedback.Toast(Severity.Info, Loc.Get("Store_UpdatesAvailable_Title"), Loc.Format("Store_UpdatesAvailable_Message", Join(updates.Select(u => u.Name))),
            new FeedbackAction(Loc.Get("Store_Review"), () => { ShowView("installed"); return Task.CompletedTask; }));
    }

    /// <summary>
    /// Opens the plugins page on one of its views and remembers the view.
    /// </summary>
    public void ShowView(string view)
    {
        // The view is saved before the event fires, so a page that opens later still lands on it.
        _settings.Update(s => s.Store.LastView = view);
        ViewRequested?.Invoke(this, view);
        _window.Value.NavigateTo("plugins");
    }

    /// <summary>Raised so the plugins page can switch to the requested view.</summary>
    public event EventHandler<string>? ViewRequested;

    public void ShowDetails(string id) => _window.Value.NavigateTo(StoreKeys.Details(id));

    public Task<StoreOutcome> InstallAsync(StoreEntry entry) => RunAsync(entry, update: false, quiet: false);

    /// <summary>
    /// Explicit manual update. Update-all runs quietly and summarizes itself instead.
    /// </summary>
    public Task<StoreOutcome> UpdateAsync(StoreEntry entry) => RunAsync(entry, update: true, quiet: false);

    /// <summary>
    /// Installs a 5.x plugin under its replacement, for the switch flow only. Progress and cancellation
    /// belong to that flow; everything else (the operations map, the removal of the saved archive) is the same as a store install.
    /// </summary>
    public async Task<StoreOutcome> InstallForSwitchAsync(StoreEntry entry, IProgress<double>? progress, CancellationToken cancellationToken)
    {
        // A second request for a plugin that already has an operation is reported as cancelled
        // rather than queued.
        if (_operations.ContainsKey(entry.Id)) return StoreOutcome.Cancelled;
        var op = new StoreOperation(entry.Id);
        _operations[entry.Id] = op;
        Raise();
        try
        {
            // Either the switch flow's token or this operation's own Cancel stops the download.
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, op.Cancel.Token);
            var download = await Downloader.DownloadAsync(entry, new Progress<DownloadProgress>(p =>
            {
                op.Fraction = p.Fraction;
                // A fraction of 1 means the bytes are in and the package is being verified, so the
                // step moves on even though the download call has not returned yet.
                if (p.Fraction >= 1) op.Step = StoreStep.Checking;
                progress?.Report(p.Fraction);
                Raise();
            }), linked.Token);
            switch (download.Failure)
            {
                case DownloadFailure.Cancelled: return StoreOutcome.Cancelled;
                case DownloadFailure.NoSpace: return StoreOutcome.NoSpace;
                case DownloadFailure.Network: return StoreOutcome.NetworkFailed;
                // Any other failure from the downloader is reported as a damaged package.
                case not DownloadFailure.None: return StoreOutcome.Damaged;
            }
            var package = download.Package!;
            op.Step = StoreStep.Installing;
            Raise();
            // The gate keeps installs one at a time across store installs, updates and the switch
            // flow.
            await _installGate.WaitAsync(cancellationToken);
            StoreOutcome result;
            try
            {
                var plan = _host.Catalog.Plan(package);
                result = plan.Kind is InstallKind.Update or InstallKind.Downgrade or InstallKind.SameVersion && plan.Existing?.State.PendingRemoval != true
                    ? StoreOutcome.Installed
                    : (await _host.InstallAsync(plan, null, cancellationToken, "store")).RestartRequired ? StoreOutcome.UpdatedAfterRestart : StoreOutcome.Installed;
            }
            finally { _installGate.Release(); }
            // The archive is deleted only after the gate is released and only on this path, so a
            // failed install keeps it until the next attempt downloads it again.
            Delete(package.SourcePath);
            _logger.LogInformation("Switch from 5.x: {Id} {Version} {Outcome}", entry.Id, entry.Version, result);
            return result;
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) { return StoreOutcome.Cancelled; }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Switch from 5.x: installing {Id} failed", entry.Id);
            return StoreOutcome.Failed;
        }
        finally
        {
            // The finally clears the operation on every path, including the early returns above,
            // so the plugin can be installed or cancelled again.
            _operations.Remove(entry.Id);
            op.Cancel.Dispose();
            Raise();
        }
    }

    /// <summary>Cancel only has effect mid-download; past that point the operation runs to its end.</summary>
    public void Cancel(string id)
    {
        // Requests to cancel after the download are ignored, so installing is never cut off
        // halfway.
        if (_operations.TryGetValue(id, out var op) && op.Step == StoreStep.Downloading) op.Cancel.Cancel();
    }

    /// <remarks>
    /// Install and update share the whole pipeline: download, consent where needed, install, removal of the downloaded archive.
    /// `quiet` suppresses the result toasts; an update-all run summarizes itself.
    /// </remarks>
    private async Task<StoreOutcome> RunAsync(StoreEntry entry, bool update, bool quiet)
    {
        // The same guard as the switch flow: one operation per plugin id at a time.
        if (_operations.ContainsKey(entry.Id)) return StoreOutcome.Cancelled;
        var op = new StoreOperation(entry.Id);
        _operations[entry.Id] = op;
        Raise();
        try
        {
            var progress = new Progress<DownloadProgress>(p =>
            {
                op.Fraction = p.Fraction;
                if (p.Fraction >= 1) op.Step = StoreStep.Checking;
                Raise();
            });
            var download = await Downloader.DownloadAsync(entry, progress, op.Cancel.Token);
            switch (download.Failure)
            {
                case DownloadFailure.Cancelled: return StoreOutcome.Cancelled;
                case DownloadFailure.NoSpace:
                    // A full disk always gets its dialog, even in quiet mode, because retrying
                    // cannot help until space is freed.
                    await NoSpaceAsync(entry, download);
                    return StoreOutcome.NoSpace;
                case DownloadFailure.Network:
                    if (!quiet) Failed(entry, "Store_DownloadFailed_Title", "Store_DownloadFailed_Message");
                    return StoreOutcome.NetworkFailed;
                case not DownloadFailure.None:
                    if (!quiet) Failed(entry, "Store_Damaged_Title", "Store_Damaged_Message");
                    return StoreOutcome.Damaged;
            }
            var package = download.Package!;

            // What an update needs consent for is only what it adds: the installed version's rights carry over.
            var existing = _host.Find(entry.Id);
            // For an update the consent list is only the permissions the new manifest adds; a
            // fresh install asks for all of them.
            var newPermissions = update && existing is not null
                ? StoreStatus.NewPermissions(existing.Manifest.Permissions, package.Manifest.Permissions)
                : package.Manifest.Permissions;
            // A fresh install always goes through consent, even with no permissions; an update
            // does only when it adds some.
            var needsApproval = !update || newPermissions.Count > 0;
            // WaitingForOk while permissions wait for approval, otherwise straight to installing.
            op.Step = needsApproval ? StoreStep.WaitingForOk : StoreStep.Installing;
            Raise();
            await _installGate.WaitAsync();
            InstallFlowResult result;
            try
            {
                // A fresh install passes no permission list and leaves consent to the install
                // flow.
                result = await _install.InstallFromStoreAsync(package, update ? newPermissions : []);
            }
            finally { _installGate.Release(); }

            // The saved file was only a stage: installing copied the package into the plugins folder.
            Delete(package.SourcePath);

            var name = package.Manifest.Name;
            var version = package.Manifest.Version;
            switch (result)
            {
                case InstallFlowResult.Installed:
                    if (update)
                    {
                        if (!quiet) _feedback.Toast(Severity.Success, Loc.Format("Store_Updated_Title", name), Loc.Format("Store_Updated_Message", version));
                        return StoreOutcome.Updated;
                    }
                    return StoreOutcome.Installed;
                case InstallFlowResult.UpdatedAfterRestart:
                    // The pending entry is recorded even in quiet mode, so ShowFinishedUpdates can
                    // name it after the relaunch.
                    RememberPending(name, version);
                    if (!quiet) _feedback.Toast(Severity.Info, Loc.Format("Store_UpdateDownloaded_Title", name, version), Loc.Get("Store_UpdateDownloaded_Message"));
                    return StoreOutcome.UpdatedAfterRestart;
                case InstallFlowResult.AlreadyInstalled:
                // An already-installed plugin is not an error here; it is counted like a cancel so
                // nothing is toasted.
                case InstallFlowResult.Cancelled:
                    return StoreOutcome.Cancelled;
                default:
                    if (!quiet) Failed(entry, "Store_Damaged_Title", "Store_Damaged_Message");
                    return StoreOutcome.Failed;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Store install of {Id} failed", entry.Id);
            if (!quiet) Failed(entry, "Store_Damaged_Title", "Store_Damaged_Message");
            return StoreOutcome.Failed;
        }
        finally
        {
            _operations.Remove(entry.Id);
            op.Cancel.Dispose();
            Raise();
        }
    }

    /// <summary>
    /// "Update all": one at a time, so nothing is verifying or applying while the next is downloading.
    /// A failure in the middle doesn't stop it; the failed ones are named at the end, and what installed stays installed.
    /// </summary>
    public async Task UpdateAllAsync()
    {
        // The list is copied up front, since each update changes what Updates would return.
        var updates = Updates.ToList();
        // A run already in progress is left alone; UpdateAllProgress being set is what marks it.
        if (updates.Count == 0 || UpdateAllProgress is not null) return;
        var updated = new List<string>();
        var failed = new List<StoreEntry>();
        var restart = false;
        for (var i = 0; i < updates.Count; i++)
        {
            // Progress is 1-based: the third of five updates shows (3, 5).
            UpdateAllProgress = (i + 1, updates.Count);
            Raise();
            switch (await RunAsync(updates[i], update: true, quiet: true))
            {
                case StoreOutcome.Updated: updated.Add(updates[i].Name); break;
                case StoreOutcome.UpdatedAfterRestart:
                    updated.Add(updates[i].Name);
                    restart = true;
                    break;
                case StoreOutcome.Cancelled: break;
                // Cancelled and no-space updates are neither counted as updated nor named as
                // failed; the no-space dialog has already spoken for itself.
                case StoreOutcome.NoSpace: break;
                default: failed.Add(updates[i]); break;
            }
        }
        UpdateAllProgress = null;
        Raise();
        if (failed.Count == 0)
        {
            if (updated.Count > 0) _feedback.Toast(Severity.Success, Loc.Format("Store_UpdatedAll_Title", updated.Count), restart ? Loc.Get("Store_UpdatedAll_Restart") : null);
            return;
        }
        var failedNames = Join(failed.Select(f => f.Name));
        var message = updated.Count > 0
            ? Loc.Format("Store_UpdateFailed_Message", Join(updated), failedNames)
            : Loc.Format("Store_UpdateFailed_None", failedNames);
        var title = failed.Count == 1 ? Loc.Get("Store_UpdateFailedOne_Title") : Loc.Format("Store_UpdateFailedMany_Title", failed.Count);
        _feedback.Toast(Severity.Warning, title, message, new FeedbackAction(Loc.Get("Store_Retry"), async () =>
        {
            // The retry only touches plugins that still need the update, then runs them one by one
            // with their own toasts.
            foreach (var retry in failed.Where(f => StateOf(f) == StorePluginState.UpdateAvailable)) await UpdateAsync(retry);
        }));
    }

    /// <summary>"Retry" runs the same action again, against whatever the plugin looks like now (it may have installed in the meantime).</summary>
    private void Failed(StoreEntry entry, string titleKey, string messageKey) =>
        _feedback.Toast(Severity.Error, Loc.Format(titleKey, entry.Name), Loc.Get(messageKey),
            new FeedbackAction(Loc.Get("Store_Retry"), () => StateOf(entry) == StorePluginState.UpdateAvailable ? UpdateAsync(entry) : InstallAsync(entry)));

    /// <summary>A full disk is fixed by freeing space, so the dialog offers the storage settings instead of a retry.</summary>
    private async Task NoSpaceAsync(StoreEntry entry, DownloadResult download)
    {
        var result = await _feedback.ShowDialogAsync(new DialogSpec(
            Loc.Get("Store_NoSpace_Title"), Loc.Format("Store_NoSpace_Body", entry.Name, FormatSize(download.NeededBytes), download.Drive ?? ""),
            [new DialogButton("settings", Loc.Get("Store_NoSpace_OpenSettings")), new DialogButton("ok", Loc.Get("Dialog_OK"), DialogButtonKind.Primary)],
            null, null, null, null, true, "ok"));
        if (result.ButtonId == "settings")
            await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:storagesense"));
    }

    /// <summary>
    /// Remembers an update that finishes with the next restart, replacing any earlier entry for the same plugin.
    /// </summary>
    private void RememberPending(string name, string version)
    {
        _settings.Update(s =>
        {
            // Entries are stored as "name version", so matching on the name plus a space replaces
            // an earlier version of the same plugin without touching a plugin whose name merely
            // starts the same.
            s.Store.FinishAfterRestart.RemoveAll(x => x.StartsWith(name + " ", StringComparison.Ordinal));
            s.Store.FinishAfterRestart.Add($"{name} {version}");
        });
    }

    /// <summary>Said after the relaunch, once per update, then forgotten.</summary>
    public void ShowFinishedUpdates()
    {
        var names = _settings.Current.Store.FinishAfterRestart;
        if (names.Count == 0) return;
        _feedback.Toast(Severity.Success, Loc.Get("Store_UpdatesFinished_Title"), Loc.Format("Store_UpdatesFinished_Message", string.Join(", ", names)));
        // The list is cleared after the toast so each finished update is announced only once.
        _settings.Update(s => s.Store.FinishAfterRestart.Clear());
    }

    /// <summary>
    /// The timer that keeps the catalog fresh: a first check two minutes in, then one every hour, each of which runs at most once a day.
    /// The remembered catalog is loaded first, so "Installed" knows the store's name even before the first check finishes.
    /// </summary>
    public void Start(DispatcherQueue dispatcher)
    {
        // Without a catalog address there is nothing to keep fresh, and no timer is started.
        if (Client.CatalogUrl is null) return;
        // The cache is read only when nothing has been fetched yet, so it never overwrites a newer
        // catalog.
        if (Current is null && Client.ReadCache() is { } cached)
        {
            var (catalog, at) = cached;
            // A cached catalog with no plugins is treated like one whose format is too new, so it
            // is shown without offering anything from it.
            Current = new CatalogResult(catalog.Plugins.Count == 0 ? CatalogOutcome.NoStoreForVersion : CatalogOutcome.Fresh, catalog, at);
            Raise();
        }
        _timer = dispatcher.CreateTimer();
        _timer.Interval = BackgroundDelay;
        // Only the first tick waits BackgroundDelay; after that the timer fires hourly and
        // CheckInBackgroundAsync's own daily gate decides whether anything runs.
        _timer.Tick += (_, _) => { _timer.Interval = TimeSpan.FromHours(1); CheckInBackgroundAsync(false); };
        _timer.Start();
    }

    /// <summary>
    /// The once-a-day check behind the notification: refreshes the catalog and says so when there are updates
    /// the user hasn't already been told about. Pressing the notification opens the plugins page.
    /// </summary>
    public async Task CheckInBackgroundAsync(bool force)
    {
        var last = _settings.Current.Store.LastBackgroundCheck;
        // The check is skipped while less than BackgroundInterval (one day) has passed since the
        // last one; force bypasses this.
        if (!force && last is { } at && DateTimeOffset.Now - at < BackgroundInterval) return;
        // The time is stored before the refresh, so a check that fails or hangs still counts and
        // is not retried until the next day.
        _settings.Update(s => s.Store.LastBackgroundCheck = DateTimeOffset.Now);
        var refreshed = await RefreshAsync(true);
        if (refreshed.Outcome != CatalogOutcome.Fresh) return;
        var updates = Updates;
        var keys = StoreStatus.UpdateKeys(updates);
        // The notification goes out only when the set of update keys differs from the last one
        // notified, so the same pending updates are announced once and a new version brings a
        // fresh notice.
        if (keys.Count == 0 || keys.SequenceEqual(_settings.Current.Store.NotifiedUpdates)) return;
        _settings.Update(s => s.Store.NotifiedUpdates = [.. keys]);
        _feedback.Notify(Severity.Info, Loc.Get("Store_UpdatesAvailable_Title"), Loc.Format("Store_UpdatesAvailable_Message", Join(updates.Select(u => u.Name))),
            new FeedbackAction(Loc.Get("Store_Review"), () => { ShowView("installed"); return Task.CompletedTask; }), null, "page:plugins");
    }

    /// <summary>"a, b and c": the store's own copy for listing specific plugins.</summary>
    public static string Join(IEnumerable<string> names)
    {
        var list = names.ToList();
        // One name or none is returned as it is; two or more join the last with the localized
        // "and", so a, b, c becomes "a, b and c".
        return list.Count > 1 ? Loc.Format("Store_ListAnd", string.Join(", ", list.Take(list.Count - 1)), list[^1]) : string.Concat(list);
    }

    /// <summary>Sizes read the way the user measures.</summary>
    public static string FormatSize(long bytes) => bytes < 1024 * 1024
        ? Loc.Format("Store_SizeKB", Math.Max(1, (int)Math.Round(bytes / 1024.0)).ToString(CultureInfo.CurrentCulture))
        : Loc.Format("Store_SizeMB", (bytes / 1024.0 / 1024.0).ToString("0.#", CultureInfo.CurrentCulture));

    private void Raise() => Changed?.Invoke(this, EventArgs.Empty);

    private void Delete(string? file)
    {
        // A missing or null path is skipped, and a file that cannot be deleted is only logged,
        // since the leftover archive does no harm to the install.
        try { if (File.Exists(file)) File.Delete(file); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogDebug(ex, "Couldn't delete {File}", file);
        }
    }
}

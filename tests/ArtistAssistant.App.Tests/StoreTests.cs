/*
 * Runs StoreService end to end through StoreRig's local server. The tests cover catalog fallbacks
 * when offline or when the server has no catalog, install and update of a single plugin,
 * update-all with one broken package, and throttled background notifications. Each test gets its
 * own rig and disposes it.
 */
using ArtistAssistant.App.Pages;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;

public sealed class StoreTests : IDisposable
{
    private readonly StoreRig _rig = new();
    private StoreService Store => _rig.Store;

    public void Dispose() => _rig.Dispose();

    [Fact]
    public async Task TheCatalogIsFreshThenCachedWhileOfflineThenNothingForThisVersion()
    {
        _rig.Publish(("com.example.a", "1.0.0", null));

        // A reachable catalog on the first refresh is reported as Fresh.
        Assert.Equal(CatalogOutcome.Fresh, (await Store.RefreshAsync(force: false)).Outcome);
        var entry = Store.Find("com.example.a")!;
        Assert.Equal(StorePluginState.NotInstalled, Store.StateOf(entry));
        // While online, the list action for a plugin that is not installed can be pressed.
        Assert.True(StorePresenter.Action(Store, entry, Store.StateOf(entry), detail: false).Enabled);

        // Offline the saved catalog still shows, but nothing that needs the network can be pressed.
        Store.Client.Simulation = StoreSimulation.Offline;
        // A forced refresh while offline falls back to the saved catalog and reports
        // CachedOffline.
        Assert.Equal(CatalogOutcome.CachedOffline, (await Store.RefreshAsync(force: true)).Outcome);
        Assert.True(Store.IsOffline);
        Assert.False(StorePresenter.Action(Store, Store.Find("com.example.a")!, StorePluginState.NotInstalled, detail: false).Enabled);

        // A 404 means there is no store for this app version: the saved copy is not offered.
        Store.Client.Simulation = StoreSimulation.None;
        // Removing the served catalog makes the server answer the next request without it.
        _rig.Server.Files.Remove("catalog.json");
        await Store.CheckForUpdatesAsync();
        Assert.Equal(CatalogOutcome.NoStoreForVersion, Store.Current!.Outcome);
        Assert.Null(Store.Find("com.example.a"));
        Assert.Equal(Severity.Info, Assert.Single(_rig.Toasts).Severity); // answered as up to date, nothing to update
    }

    [Fact]
    public async Task AStorePluginInstallsThenUpdatesFromTheListener()
    {
        _rig.Publish(("com.example.a", "1.0.0", null));
        await _rig.InstallAllAsync();

        var plugin = _rig.Host.Find("com.example.a")!;
        Assert.Equal(InstalledSource.Store, Store.SourceOf(plugin));
        Assert.Equal(StorePluginState.Installed, Store.StateOf(Store.Find("com.example.a")!));
        // The downloads folder must be empty once the install finishes.
        Assert.Empty(Directory.GetFiles(Path.Combine(_rig.Paths.StoreFolder, "downloads"))); // the archive was only a stage

        _rig.Publish(("com.example.a", "1.1.0", null));
        await Store.RefreshAsync(force: true);
        // Republishing at 1.1.0 and refreshing must list exactly one update.
        var update = Assert.Single(Store.Updates);

        Assert.Equal(StoreOutcome.Updated, await Store.UpdateAsync(update));
        Assert.Equal("1.1.0", _rig.Host.Find("com.example.a")!.Installed.State.Version);
        Assert.Empty(Store.Updates);
        // Once the update is done, no operation is left recorded for the plugin.
        Assert.Null(Store.OperationOf("com.example.a"));
        Assert.Equal(Severity.Success, _rig.Toasts[^1].Severity);
    }

    [Fact]
    public async Task UpdateAllRunsEachInTurnKeepsWhatInstalledAndNamesWhatFailed()
    {
        _rig.Publish(("com.example.a", "1.0.0", null), ("com.example.b", "1.0.0", null));
        await _rig.InstallAllAsync();
        _rig.Publish(("com.example.a", "2.0.0", null), ("com.example.b", "2.0.0", null));
        _rig.Server.Files["com.example.a-2.0.0.aaplugin"] = [1, 2, 3]; // cut off: not the size the catalog gives
        await Store.RefreshAsync(force: true);
        var steps = new List<(int, int)>();
        // Changed can fire many times per step, so each distinct (done, total) pair is recorded
        // once.
        Store.Changed += (_, _) => { if (Store.UpdateAllProgress is { } p && !steps.Contains(p)) steps.Add(p); };

        await Store.UpdateAllAsync();

        // The progress counts both plugins, including the one whose download fails, and is cleared
        // when the run ends.
        Assert.Equal([(1, 2), (2, 2)], steps);
        Assert.Null(Store.UpdateAllProgress);
        Assert.Equal("2.0.0", _rig.Host.Find("com.example.b")!.Installed.State.Version);
        Assert.Equal("com.example.a", Assert.Single(Store.Updates).Id);
        Assert.Equal(Severity.Warning, Assert.Single(_rig.Toasts).Severity); // one summary, no toast per update
    }

    [Fact]
    public async Task TheBackgroundCheckNotifiesOncePerSetOfUpdatesAndAtMostDaily()
    {
        _rig.Publish(("com.example.a", "1.0.0", null));
        await _rig.InstallAllAsync();
        _rig.Publish(("com.example.a", "1.1.0", null));

        // With no earlier check, an unforced background check runs and posts one notification.
        await Store.CheckInBackgroundAsync(force: false);
        var said = Assert.Single(_rig.Notifications.Items);
        // The notification leads to the plugins page.
        Assert.Equal("page:plugins", said.ActionRoute);

        await Store.CheckInBackgroundAsync(force: true); // the same updates are not announced again
        _rig.Publish(("com.example.a", "1.2.0", null));
        await Store.CheckInBackgroundAsync(force: false); // checked under a day ago: skipped
        Assert.Single(_rig.Notifications.Items);

        await Store.CheckInBackgroundAsync(force: true);
        // A forced check skips the daily limit, and 1.2.0 is a new set of updates, so a second
        // notification follows.
        Assert.Equal(2, _rig.Notifications.Items.Count);
    }
}

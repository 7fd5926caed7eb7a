/*
 * Builds the app's store stack over a temp data folder, with packages and catalog served by a
 * local TestServer. The static Trust writes a trusted-publisher file beside the test binaries
 * before any PluginHost reads it. Publish signs one package per plugin and replaces the served
 * catalog. InstallAllAsync then refreshes and installs every entry. Quiet and FakeWindow fill the
 * notification, sound and window slots with objects that do nothing visible.
 */
using System.Security.Cryptography;
using System.Text.Json;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Notifications;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Core.Tests;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.UI;

/// <summary>The store as App.cs joins it (settings, feedback, plugin host, install flow) over a temp data folder,
/// with its catalog and signed packages served from 127.0.0.1.</summary>
sealed class StoreRig : IDisposable
{
    /// <summary>The official key; PluginHost reads the publishers it trusts from beside the app, here the test output folder.</summary>
    public static readonly string OfficialPem = Trust();

    static string Trust()
    {
        // The PEM is what Pkg.Build signs packages with; the key record is what gets written to
        // the trust file.
        var (pem, key) = PluginSigning.CreateKeyPair(StoreStatus.OfficialPublisher);
        // The file is written with web defaults, which gives camelCase names, into the app base
        // directory where PluginHost looks for trusted publishers.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "TrustedPublishers.json"),
            JsonSerializer.Serialize(new[] { key }, new JsonSerializerOptions(JsonSerializerDefaults.Web)));
        return pem;
    }

    public readonly TempDir Dir = new();
    public readonly TestServer Server = new();
    public readonly AppPaths Paths;
    public readonly SettingsService Settings;
    public readonly NotificationStore Notifications;
    public readonly FeedbackService Feedback;
    public readonly PluginHost Host;
    public readonly StoreService Store;
    public readonly FakeWindow Window = new();
    public readonly List<(Severity Severity, string Title)> Toasts = [];

    public StoreRig()
    {
        // Reading the field guarantees its initializer has run, so the trust file exists before
        // PluginHost is built.
        _ = OfficialPem;
        Paths = new AppPaths(Dir["data"]);
        Paths.EnsureCreated();
        Settings = new SettingsService(new SettingsStore(Paths.SettingsFile), NullLogger<SettingsService>.Instance);
        Notifications = new NotificationStore(Paths.NotificationsFile);
        // One Lazy is shared by FeedbackService, InstallFlow and StoreService, so all of them
        // reach the same FakeWindow that tests inspect.
        var window = new Lazy<IAppWindow>(() => Window);
        Feedback = new FeedbackService(Settings, Notifications, new Quiet(), new Quiet(), window, NullLogger<FeedbackService>.Instance);
        // Toasts are kept as (severity, title) so tests can count them and check the last one.
        Feedback.ToastRequested += (_, t) => Toasts.Add((t.Severity, t.Title));
        Host = new PluginHost(new PluginCatalog(Paths.PluginsFolder), Settings, Feedback, new BadgeService(Settings, Notifications),
            NullLogger<PluginHost>.Instance);
        // An empty argument list gives default options, and only the catalog URL is pointed at the
        // local server.
        var options = StartupOptions.Parse([]) with { StoreCatalog = Server.Url + "catalog.json" };
        Store = new StoreService(Host, new InstallFlow(Host, Feedback, Settings, window, NullLogger<InstallFlow>.Instance),
            Feedback, Settings, Paths, options, window, NullLogger<StoreService>.Instance);
    }

    /// <summary>Serves a catalog listing these plugins, each with a package signed by the official key.</summary>
    public void Publish(params (string Id, string Version, string? Replaces)[] plugins)
    {
        var entries = plugins.Select(p =>
        {
            var name = $"{p.Id}-{p.Version}.aaplugin";
            // Any earlier package of the same id and version is removed so Pkg.Build writes a
            // fresh one.
            File.Delete(Dir[name]);
            // The assembly name keeps only the letters of the id, so "com.example.a" becomes
            // "comexamplea".
            var bytes = File.ReadAllBytes(Pkg.Build(Dir[name], Pkg.Manifest(p.Id, p.Version, assembly: string.Concat(p.Id.Where(char.IsLetter))), (OfficialPem, StoreStatus.OfficialPublisher)));
            Server.Files[name] = bytes;
            return new
            {
                id = p.Id, name = p.Id, publisher = StoreStatus.OfficialPublisher, summary = "s", version = p.Version,
                minAppVersion = "0.1.0", replaces5x = p.Replaces, permissions = new[] { "notifications" },
                download = new { url = name, size = bytes.Length, sha256 = Convert.ToHexStringLower(SHA256.HashData(bytes)) },
            };
        }).ToList();
        // Each call replaces the whole catalog, so plugins or versions from an earlier Publish are
        // no longer listed.
        Server.Files["catalog.json"] = JsonSerializer.SerializeToUtf8Bytes(new { schemaVersion = 1, updatedAt = "2025-01-02T03:04:05Z", plugins = entries });
    }

    /// <summary>Installs every listed plugin the way the switch from 5.x does: straight from the store, without a dialog.</summary>
    public async Task InstallAllAsync()
    {
        await Store.RefreshAsync(force: true);
        // A forced refresh must leave Current and Catalog set, and every entry must install
        // without a dialog.
        foreach (var entry in Store.Current!.Catalog!.Plugins)
            Assert.Equal(StoreOutcome.Installed, await Store.InstallForSwitchAsync(entry, null, default));
    }

    public void Dispose()
    {
        // The server stops before the temp folder holding its packages is deleted.
        Server.Dispose();
        Dir.Dispose();
    }
}

/// <summary>Windows notifications and sound that go nowhere.</summary>
sealed class Quiet : IWindowsNotifications, ISoundPlayer
{
    /// <summary>
    /// The empty accessors discard every handler, so Invoked never reaches anyone.
    /// </summary>
    public event EventHandler<WindowsNotificationInvokedEventArgs>? Invoked { add { } remove { } }
    public void Register() { }
    public void Show(NotificationRecord record, bool withSound) { }
    public void ShowStillRunning() { }
    public void HandleLaunchActivation() { }
    public void PlayNotification() { }
}

/// <summary>A window that is never shown: it records where it was sent and whether it quit for an update.</summary>
sealed class FakeWindow : IAppWindow
{
    public List<string> Pages { get; } = [];
    public bool QuitForUpdateCalled { get; private set; }
    public bool IsVisibleToUser => false;
    public bool IsStartupDone => true;
    public WindowId WindowId => default;
    public void NavigateTo(string pageKey) => Pages.Add(pageKey);
    public void QuitForUpdate() => QuitForUpdateCalled = true;
    public void ShowAndActivate() { }
    public void OpenNotificationCenter() { }
    public void RestartApp() { }
    /// <summary>
    /// Any attempt to show a dialog through the window fails the test.
    /// </summary>
    public Task<DialogResult> ShowDialogAsync(DialogSpec spec) => throw new NotSupportedException();
    public Task<DialogSession> OpenDialogAsync(DialogSpec spec) => throw new NotSupportedException();
}

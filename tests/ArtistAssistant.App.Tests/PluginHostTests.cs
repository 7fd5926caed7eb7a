/*
 * Tests the plugin host end to end against real packages: two small assemblies are compiled in
 * memory with Roslyn, laid out with a manifest and a copy of the SDK, zipped, and installed into
 * temporary folders. Each StartHost builds a fresh settings service, host and catalog over the
 * same root, so a second call acts as an app restart and shows what was persisted. Installs skip
 * InstallFlow's prompts and go straight through Plan and InstallAsync. Tests that seed
 * PluginHost.BundledFolder rely on Dispose deleting it separately from the temporary root.
 */
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Loader;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Notifications;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.Extensions.Logging.Abstractions;

/// <summary>
/// The plugin host and install flow on packages built here. Safe mode is on unless a test says otherwise: activating
/// code needs the app's window (WinRT), which these tests can't have.
/// </summary>
public sealed class PluginHostTests : IDisposable
{
    private const string Id = "com.example.demo";
    /// <summary>
    /// Each test instance gets a new temporary root; settings, notifications and installed plugins
    /// all live under it, and Dispose deletes it.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("aa-plugins-").FullName;
    /// <summary>
    /// Each StartHost replaces this, so assertions on settings read what the most recent host saw.
    /// </summary>
    private SettingsService _settings = null!;
    private FeedbackService _feedback = null!;

    public void Dispose()
    {
        Directory.Delete(_root, true);
        if (Directory.Exists(PluginHost.BundledFolder)) Directory.Delete(PluginHost.BundledFolder, true);
    }

    private async Task<PluginHost> StartHost(bool safeMode = true)
    {
        _settings = new SettingsService(new SettingsStore(Path.Combine(_root, "settings.json")), NullLogger<SettingsService>.Instance);
        // Written only when it differs from what the previous start saved; for example, a start
        // with safeMode false after a default start flips the stored value from true to false.
        if (_settings.Current.Plugins.SafeMode != safeMode) _settings.Update(s => s.Plugins.SafeMode = safeMode);
        var store = new NotificationStore(Path.Combine(_root, "notifications.json"));
        // The window factory throws if anything reaches for the app window, since these tests have
        // none.
        _feedback = new FeedbackService(_settings, store, new Quiet(), new Quiet(),
            new Lazy<IAppWindow>(() => throw new InvalidOperationException("no window here")), NullLogger<FeedbackService>.Instance);
        var host = new PluginHost(new PluginCatalog(Path.Combine(_root, "plugins")), _settings, _feedback,
            new BadgeService(_settings, store), NullLogger<PluginHost>.Instance);
        await host.StartAsync();
        return host;
    }

    /// <summary>What InstallFlow does with a file once the person agreed.</summary>
    private static async Task<PluginRuntime> Install(PluginHost host, string file) =>
        (await host.InstallAsync(host.Catalog.Plan(Read(host, file)), null, default)).Runtime;

    /// <summary>
    /// Reads with the host's own trusted publishers and SDK version.
    /// </summary>
    private static PluginPackage Read(PluginHost host, string file) => PluginPackageReader.Read(file, host.Trusted, host.HostSdkVersion);

    private string Package(string version)
    {
        // Each call uses a fresh GUID folder, so Package("1.0.0") and Package("2.0.0") in one test
        // don't collide; the zip sits beside the folder and holds its contents at the root,
        // manifest.json included.
        var folder = Layout(Path.Combine(_root, "src", Guid.NewGuid().ToString("N")), Id, version);
        ZipFile.CreateFromDirectory(folder, folder + InstallFlow.FileExtension);
        return folder + InstallFlow.FileExtension;
    }

    /// <summary>A plugin laid out as installed: manifest.json, lib/Demo.dll, its private DemoHelper.dll and a copy of the SDK.</summary>
    private static string Layout(string folder, string id, string version, string sdk = "1.8")
    {
        var lib = Directory.CreateDirectory(Path.Combine(folder, "lib")).FullName;
        // Triple-dollar interpolation takes holes in triple braces, so the JSON's single braces
        // stay literal; entry names the assembly and type that the load test later creates.
        File.WriteAllText(Path.Combine(folder, "manifest.json"), $$$"""
            {"id":"{{{id}}}","name":"Demo","version":"{{{version}}}","author":"Tests","sdkVersion":"{{{sdk}}}",
             "entry":{"assembly":"lib/Demo.dll","type":"Demo.Plugin"}}
            """);
        File.WriteAllBytes(Path.Combine(lib, "DemoHelper.dll"), Assemblies.Value.Helper);
        File.WriteAllBytes(Path.Combine(lib, "Demo.dll"), Assemblies.Value.Plugin);
        // A private copy of the SDK goes in lib; the load test expects the plugin's context to
        // leave it unused in favour of the host's.
        File.Copy(typeof(IPlugin).Assembly.Location, Path.Combine(lib, "ArtistAssistant.Sdk.dll"));
        return folder;
    }

    /// <summary>
    /// Compiled once per test run and shared by every test; the references are every assembly the
    /// test process trusts, the SDK among them, so the demo source can implement IPlugin.
    /// </summary>
    private static readonly Lazy<(byte[] Helper, byte[] Plugin)> Assemblies = new(() =>
    {
        var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")!).Split(Path.PathSeparator)
            .Select(p => (MetadataReference)MetadataReference.CreateFromFile(p)).ToList();
        byte[] Compile(string name, string source)
        {
            using var output = new MemoryStream();
            var result = CSharpCompilation.Create(name, [CSharpSyntaxTree.ParseText(source)], references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)).Emit(output);
            // A compile error fails the test, with the compiler's diagnostics as the message.
            Assert.True(result.Success, string.Join("\n", result.Diagnostics));
            return output.ToArray();
        }
        // Run throws for a null context and does nothing otherwise, which gives a test an
        // exception raised inside a private dependency rather than in Demo.dll.
        var helper = Compile("DemoHelper", """
            public static class Helper
            {
                public static System.Threading.Tasks.Task Run(object context) =>
                    context is null ? throw new System.InvalidOperationException("no context") : System.Threading.Tasks.Task.CompletedTask;
            }
            """);
        // Demo is compiled against the helper's image, so Demo.dll references DemoHelper, which
        // has to resolve from lib at load time.
        references.Add(MetadataReference.CreateFromImage(helper));
        return (helper, Compile("Demo", """
            namespace Demo;
            public sealed class Plugin : ArtistAssistant.Sdk.IPlugin
            {
                public System.Threading.Tasks.Task ActivateAsync(ArtistAssistant.Sdk.IPluginContext context, System.Threading.CancellationToken cancellationToken) => Helper.Run(context);
                public System.Threading.Tasks.Task DeactivateAsync() => System.Threading.Tasks.Task.CompletedTask;
            }
            """));
    });

    [Fact]
    public async Task APackageFileInstallsEnabledAndStaysInstalled()
    {
        var host = await StartHost();

        var p = await Install(host, Package("1.0.0"));

        Assert.Same(p, Assert.Single(host.Plugins));
        Assert.True(p.IsEnabled);
        // The plugin is enabled but Paused rather than running, because safe mode holds activation
        // back.
        Assert.Equal(PluginState.Paused, p.State);
        Assert.True(File.Exists(p.Installed.EntryAssemblyPath));
        // A second start over the same root finds the install on disk.
        Assert.Equal(Id, Assert.Single((await StartHost()).Plugins).Id);
    }

    [Fact]
    public async Task APluginLoadsInItsOwnContextSharingTheHostsSdkAndWhatItThrowsIsTracedToIt()
    {
        var host = await StartHost();
        var p = await Install(host, Package("1.0.0"));
        // The context is built here directly, since a host in safe mode loads nothing.
        var context = new PluginLoadContext(p.Id, p.Installed.EntryAssemblyPath, NullLogger.Instance);

        var assembly = context.LoadFromAssemblyPath(p.Installed.EntryAssemblyPath);
        var plugin = (IPlugin)Activator.CreateInstance(assembly.GetType(p.Manifest.Entry.Type)!)!;
        // NoContext answers every member with null, and Helper.Run only checks the context itself
        // for null, so activation completes.
        await plugin.ActivateAsync(DispatchProxy.Create<IPluginContext, NoContext>(), default);
        await plugin.DeactivateAsync();
        // A null context makes Helper.Run throw from DemoHelper, not from Demo.dll.
        var thrown = await Assert.ThrowsAsync<InvalidOperationException>(() => plugin.ActivateAsync(null!, default));

        Assert.Same(context, AssemblyLoadContext.GetLoadContext(assembly));
        // The throwing method's assembly is DemoHelper, loaded by the same context, so the
        // plugin's private dependencies resolve into it.
        Assert.Same(context, AssemblyLoadContext.GetLoadContext(thrown.TargetSite!.DeclaringType!.Assembly));
        // The SDK comes from the host, not from lib; a second copy would give a different IPlugin
        // type, and the cast to IPlugin above would fail.
        Assert.DoesNotContain(context.Assemblies, a => a.GetName().Name == "ArtistAssistant.Sdk");
        // TryContain recognises an exception from the plugin's code and rejects one the test
        // itself made.
        Assert.True(host.TryContain(thrown));
        Assert.False(host.TryContain(new InvalidOperationException()));
        context.Unload();
    }

    [Fact]
    public async Task TheBundledPluginIsSeededOnceAndNotAgainAfterItsUninstalled()
    {
        Layout(Path.Combine(PluginHost.BundledFolder, "Demo"), Id, "1.0.0");

        var first = await StartHost();
        var installedAt = Assert.Single(first.Plugins).Installed.State.InstalledAt;
        var again = await StartHost();
        // A second start doesn't seed the plugin again, so InstalledAt stays the same.
        Assert.Equal(installedAt, Assert.Single(again.Plugins).Installed.State.InstalledAt);

        await again.UninstallAsync(again.Find(Id)!);
        // Uninstalling a bundled plugin records it as declined; this keeps the next start from
        // seeding it, while the plugin still counts as bundled.
        Assert.Equal([Id], _settings.Current.Plugins.DeclinedBundled);
        var afterUninstall = await StartHost();
        Assert.Empty(afterUninstall.Plugins);
        Assert.True(afterUninstall.IsBundled(Id));
    }

    [Fact]
    public async Task TheAppsBuildOutputBundlesTheNotesPluginAndANewInstallStartsWithIt()
    {
        // AppOutDir comes from an assembly metadata attribute on the test assembly; the app's
        // BundledPlugins tree is copied into the bundled folder before the host starts.
        var output = typeof(PluginHostTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppOutDir").Value!;
        var bundled = Path.Combine(output, "BundledPlugins");
        foreach (var file in Directory.EnumerateFiles(bundled, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(PluginHost.BundledFolder, Path.GetRelativePath(bundled, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }

        // Exactly one plugin is seeded from the app's bundled set.
        var notes = Assert.Single((await StartHost()).Plugins);

        Assert.Equal("com.artistassistant.notes", notes.Id);
        Assert.True(File.Exists(notes.Installed.EntryAssemblyPath));
    }

    [Fact]
    public async Task WithLoadOnStartupAnEnabledPluginIsActivatedAtStart()
    {
        // The plugin is installed under safe mode, and the next start turns safe mode off.
        await Install(await StartHost(), Package("1.0.0"));

        var p = Assert.Single((await StartHost(safeMode: false)).Plugins);

        // Activation needs the app's window, which isn't here: the host tried, so the plugin is no longer Off.
        Assert.True(_settings.Current.Plugins.LoadOnStartup);
        Assert.NotEqual(PluginState.Off, p.State);
    }

    [Fact]
    public async Task ABundledPluginForANewerSdkIsRefused()
    {
        // This layout asks for SDK 1.9 where the others use 1.8 and install, so the host skips it
        // at start.
        Layout(Path.Combine(PluginHost.BundledFolder, "Future"), Id, "1.0.0", sdk: "1.9");

        var host = await StartHost();

        Assert.Empty(host.Plugins);
    }

    [Fact]
    public async Task TurningAPluginOffAndOnIsSavedAndSafeModeHoldsItBack()
    {
        var host = await StartHost();
        var p = await Install(host, Package("1.0.0"));

        await host.SetEnabledAsync(p, false);
        Assert.Equal(PluginState.Off, p.State);
        // Turning the plugin off takes effect at once and persists to the next start.
        Assert.False(Assert.Single((await StartHost()).Plugins).IsEnabled);

        await host.SetEnabledAsync(p, true);
        // Turning it back on gives Paused, not running, while safe mode is on.
        Assert.Equal(PluginState.Paused, p.State);
        Assert.True(Assert.Single((await StartHost()).Plugins).IsEnabled);
    }

    [Fact]
    public async Task AnUninstallCanBeUndoneUntilTheNextStart()
    {
        var host = await StartHost();
        var p = await Install(host, Package("1.0.0"));

        await host.UninstallAsync(p);
        Assert.Empty(host.Plugins);
        // Uninstall only marks the plugin for removal and its files stay until the next start,
        // which lets Undo restore the same runtime.
        Assert.True(host.Catalog.Find(Id)!.State.PendingRemoval);
        await host.UndoUninstallAsync(p);
        Assert.Same(p, host.Find(Id));
        Assert.Empty(_settings.Current.Plugins.DeclinedBundled);

        await host.UninstallAsync(p);
        Assert.Empty((await StartHost()).Plugins);
        // The second uninstall is not undone, so the next start removes the plugin's folder.
        Assert.False(Directory.Exists(Path.Combine(_root, "plugins", Id)));
    }

    [Fact]
    public async Task AStoreUpdateInstallsWithoutAskingAndADowngradeAsks()
    {
        var host = await StartHost();
        var p = await Install(host, Package("1.0.0"));
        var asked = false;
        // Any use of the window sets asked and then throws, so asked shows whether the flow tried
        // to prompt.
        var flow = new InstallFlow(host, _feedback, _settings,
            new Lazy<IAppWindow>(() => { asked = true; throw new InvalidOperationException("no window here"); }), NullLogger<InstallFlow>.Instance);

        var update = Read(host, Package("2.0.0"));
        Assert.Equal(InstallKind.Update, host.Catalog.Plan(update).Kind);
        // An update from the store installs with no prompt.
        Assert.Equal(InstallFlowResult.Installed, await flow.InstallFromStoreAsync(update, []));
        Assert.False(asked);
        Assert.Equal("2.0.0", p.Installed.State.Version);

        var downgrade = Read(host, Package("1.0.0"));
        Assert.Equal(InstallKind.Downgrade, host.Catalog.Plan(downgrade).Kind);
        // A downgrade reaches for the window to ask; with no window here, 2.0.0 stays installed.
        await flow.InstallFromStoreAsync(downgrade, []);
        Assert.True(asked);
        Assert.Equal("2.0.0", p.Installed.State.Version);
    }

    /// <summary>
    /// Returns null for every call, so each IPluginContext member reads as null; the class is
    /// non-sealed with a parameterless constructor, as DispatchProxy.Create requires.
    /// </summary>
    public class NoContext : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => null;
    }
}

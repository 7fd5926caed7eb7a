/*
 * Drives PluginCatalog through install, update, disable, removal and restart. A restart is
 * modelled by a new catalog on the same folder followed by Load. Plan classifies a package against
 * what is installed, and throws for unmet dependencies or entry-assembly name clashes.
 * InstallAsync then carries out that plan, taking the plan rather than the package.
 */
using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Tests;

public class PluginCatalogTests
{
    /// <summary>
    /// Builds each package under a unique file name because several share one folder. It reads the
    /// package with no trusted publishers, so every package here is unsigned.
    /// </summary>
    static PluginPackage Package(TempDir dir, string version, string id = "com.example.demo", string assembly = "Demo",
        params object[] dependencies)
        => PluginPackageReader.Read(Pkg.Build(dir[$"{Guid.NewGuid():N}.aaplugin"], Pkg.Manifest(id, version, assembly: assembly,
            dependencies: dependencies)), [], Pkg.HostSdk);

    /// <summary>
    /// Load reads the folder's state; calling it on a new catalog stands in for an app restart.
    /// </summary>
    static PluginCatalog Loaded(string folder)
    {
        var catalog = new PluginCatalog(folder);
        catalog.Load();
        return catalog;
    }

    [Fact]
    public async Task InstallUpdateAndRemoveAcrossRestarts()
    {
        using var dir = new TempDir();
        var folder = dir["plugins"];
        var catalog = Loaded(folder);

        var plan = catalog.Plan(Package(dir, "1.0.0"));
        Assert.Equal(InstallKind.New, plan.Kind);
        var installed = await catalog.InstallAsync(plan, previousVersionInUse: false, source: "file");
        Assert.True(File.Exists(installed.EntryAssemblyPath));
        Assert.Equal((true, null, "file"), (installed.State.Enabled, installed.Problem, installed.State.Source));

        catalog.Update("com.example.demo", s => s.Enabled = false);
        var update = catalog.Plan(Package(dir, "1.1.0"));
        Assert.Equal(InstallKind.Update, update.Kind);
        // With previousVersionInUse true, the old version's folder stays on disk and is recorded
        // as stale. The disabled state set before the update carries over.
        var updated = await catalog.InstallAsync(update, previousVersionInUse: true);
        Assert.Equal(["1.0.0"], updated.State.StaleVersions); // still loaded: kept until the next start
        Assert.False(updated.State.Enabled);
        Assert.True(Directory.Exists(Path.Combine(folder, "com.example.demo", "1.0.0")));

        catalog.MarkPendingRemoval("com.example.demo");
        catalog.UndoRemoval("com.example.demo");
        // On load, stale version folders are deleted, and a removal that was undone has no effect.
        var restarted = Loaded(folder);
        var plugin = Assert.Single(restarted.Plugins);
        Assert.Equal(("1.1.0", false), (plugin.Manifest.Version, plugin.State.Enabled));
        Assert.Empty(plugin.State.StaleVersions);
        Assert.False(Directory.Exists(Path.Combine(folder, "com.example.demo", "1.0.0")));

        // Removal takes effect at the next Load, which deletes the plugin's whole folder.
        restarted.MarkPendingRemoval("com.example.demo");
        Assert.Empty(Loaded(folder).Plugins);
        Assert.False(Directory.Exists(Path.Combine(folder, "com.example.demo")));
    }

    [Fact]
    public async Task PlanReportsDowngradesAndRefusesUnmetDependenciesAndNameClashes()
    {
        using var dir = new TempDir();
        var catalog = Loaded(dir["plugins"]);
        await catalog.InstallAsync(catalog.Plan(Package(dir, "2.0.0", "com.example.base", "Base")), false);

        Assert.Equal(InstallKind.Downgrade, catalog.Plan(Package(dir, "1.0.0", "com.example.base", "Base")).Kind);
        var same = catalog.Plan(Package(dir, "2.0.0", "com.example.base", "Base"));
        Assert.Equal(InstallKind.SameVersion, same.Kind);
        // A plan for the version already installed is refused when installed.
        await Assert.ThrowsAsync<InvalidOperationException>(() => catalog.InstallAsync(same, false));

        // A dependency needing at least 2.1.0 fails against the installed 2.0.0, and the exception
        // names the version required. An exact 2.0.0 requirement is met.
        var needsNewer = Assert.Throws<PackageException>(() => catalog.Plan(
            Package(dir, "1.0.0", "com.example.app", "App", new { id = "com.example.base", version = ">=2.1.0" })));
        Assert.Equal((PackageProblem.MissingDependency, "2.1.0"), (needsNewer.Problem, needsNewer.DependencyVersion));
        catalog.Plan(Package(dir, "1.0.1", "com.example.app", "App", new { id = "com.example.base", version = "2.0.0" }));

        // The entry assembly name base clashes with the installed Base despite the different case.
        // Once Base is marked for removal, the name is free and the plan succeeds.
        var clash = Assert.Throws<PackageException>(() => catalog.Plan(Package(dir, "1.0.0", "com.example.other", "base")));
        Assert.Equal(PackageProblem.AssemblyNameInUse, clash.Problem);
        catalog.MarkPendingRemoval("com.example.base");
        Assert.Equal(InstallKind.New, catalog.Plan(Package(dir, "1.0.1", "com.example.other", "base")).Kind);
    }
}

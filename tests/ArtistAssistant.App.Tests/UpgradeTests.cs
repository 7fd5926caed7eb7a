using ArtistAssistant.App.Services.Upgrade;
using ArtistAssistant.Core.Legacy;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Core.Store;
using Microsoft.Extensions.Logging.Abstractions;

/// <summary>The switch from 5.x against a 5.x folder and a StandInFiveXInstall, both named by the environment as at run time.</summary>
public sealed class UpgradeTests : IDisposable
{
    private const string Moodboard = "com.artistassistant.moodboard";
    private readonly StoreRig _rig = new();
    private readonly string _install;

    public UpgradeTests()
    {
        var fiveX = Directory.CreateDirectory(_rig.Dir["5x"]).FullName;
        Directory.CreateDirectory(Path.Combine(fiveX, "Plugins", "moodboard"));
        Directory.CreateDirectory(Path.Combine(fiveX, "Plugins", "almanac"));
        _install = Directory.CreateDirectory(_rig.Dir["5x-install"]).FullName;
        Marker("installed.txt", true);
        Environment.SetEnvironmentVariable(FiveXFolder.TestFolderVariable, fiveX);
        Environment.SetEnvironmentVariable(FiveXInstallFactory.StandInVariable, _install);
        // Almanac's 5.x folder is here but the store has no plugin for it: it is left out.
        _rig.Publish((Moodboard, "1.0.0", "Moodboard"), ("com.example.other", "1.0.0", null));
    }

    public void Dispose() => _rig.Dispose();

    private UpgradeSettings State => _rig.Settings.Current.Upgrade;

    private void Marker(string name, bool present)
    {
        if (present) File.WriteAllText(Path.Combine(_install, name), "");
        else File.Delete(Path.Combine(_install, name));
    }

    private UpgradeService Upgrade() => new(_rig.Settings, _rig.Store, _rig.Host, _rig.Feedback, _rig.Paths, NullLogger<UpgradeService>.Instance);

    private static async Task PassAsync(UpgradeService upgrade)
    {
        for (var i = 0; upgrade.IsRunning && i < 300; i++) await Task.Delay(50);
        Assert.False(upgrade.IsRunning);
    }

    [Fact]
    public async Task ChosenToolsComeFromTheStoreAndAnImportThatCantRunHoldsTheRemovalUntilResumed()
    {
        var upgrade = Upgrade();
        Assert.True(upgrade.ShouldOffer);
        var tools = await upgrade.ToolsAsync();
        Assert.Equal([Moodboard], tools.Select(t => t.Id));

        upgrade.Begin(tools, startWithWindows: false);
        await PassAsync(upgrade);

        // Installed from the store; its importer needs the plugin running, which takes a window this test has not.
        Assert.Equal(InstalledSource.Store, _rig.Store.SourceOf(_rig.Host.Find(Moodboard)!));
        Assert.Equal(UpgradeToolStep.Failed, UpgradePlan.Step(State, Moodboard));
        Assert.Equal(UpgradeRemoveStep.Held, State.Remove5);
        Assert.True(File.Exists(Path.Combine(_install, "installed.txt")));

        // After a restart the page picks up where it stopped: the plugin is already installed, so the tool goes on to
        // its import (which again can't run here), and the held removal is weighed again.
        var again = Upgrade();
        Assert.True(again.ShouldResume);
        var importing = false;
        _rig.Settings.Changed += (_, e) => importing |= UpgradePlan.Step(e.Current.Upgrade, Moodboard) == UpgradeToolStep.Importing;
        again.Resume();
        await PassAsync(again);
        Assert.True(importing);
        Assert.Equal(UpgradeToolStep.Failed, UpgradePlan.Step(State, Moodboard));
        Assert.Equal(UpgradeRemoveStep.Held, State.Remove5);
    }

    [Fact]
    public async Task FiveXIsRemovedAtTheEndOfAPassUnlessItIsKeptOrStillOpen()
    {
        Marker("keep.txt", true);
        var upgrade = Upgrade();
        upgrade.Begin([], startWithWindows: false);
        await PassAsync(upgrade);
        Assert.Equal(UpgradeRemoveStep.Kept, State.Remove5);

        Marker("keep.txt", false);
        Marker("running.txt", true);
        await upgrade.RemoveNowAsync();
        Assert.Equal(UpgradeRemoveStep.Held, State.Remove5);
        Assert.True(File.Exists(Path.Combine(_install, "installed.txt")));

        Marker("running.txt", false);
        upgrade.Begin([], startWithWindows: false);
        await PassAsync(upgrade);
        Assert.Equal(UpgradeRemoveStep.Done, State.Remove5);
        Assert.True(File.Exists(Path.Combine(_install, "removed.txt")));
        Assert.False(upgrade.Install.IsInstalled);
        Assert.True(UpgradePlan.Finished(State));
    }
}

/*
 * Checks SettingsStore loading and saving, including damaged and schema-1 files. Checks which
 * AppSettings values reset and restore keep, then walks UpgradePlan through its queue of tool
 * imports. Load returns the settings together with the file's schema version, the path of any
 * backup copy it made and a problem string. A damaged file therefore yields defaults and a report
 * rather than an exception.
 */
using ArtistAssistant.Core.Settings;

namespace ArtistAssistant.Core.Tests;

public class SettingsTests
{
    [Fact]
    public void SavedSettingsLoadBack()
    {
        using var dir = new TempDir();
        var store = new SettingsStore(dir["settings.json"]);
        var settings = store.Load().Settings;
        settings.Appearance.Accent = AccentColor.Ochre;
        settings.Home.HiddenWidgets.Add("clock");
        store.Save(settings);

        var loaded = store.Load();
        // Saving writes schema 2, so loading it back reports FileVersion 2 and makes no backup.
        Assert.Equal((2, null, null), (loaded.FileVersion, loaded.BackupPath, loaded.Problem));
        Assert.Equal(AccentColor.Ochre, loaded.Settings.Appearance.Accent);
        Assert.Equal(["clock"], loaded.Settings.Home.HiddenWidgets);
    }

    [Fact]
    public void DamagedFileIsKeptAsideAndDefaultsLoad()
    {
        using var dir = new TempDir();
        File.WriteAllText(dir["settings.json"], "{ \"appearance\": ");

        var result = new SettingsStore(dir["settings.json"]).Load();

        Assert.Equal("damaged", result.Problem);
        Assert.Equal("{ \"appearance\": ", File.ReadAllText(result.BackupPath!));
        // The unreadable bytes are kept in a file whose name starts settings.damaged., while the
        // default settings load.
        Assert.StartsWith("settings.damaged.", Path.GetFileName(result.BackupPath));
        Assert.Equal(AccentColor.Cobalt, result.Settings.Appearance.Accent);
    }

    [Fact]
    public void SchemaOneFileMigratesToSchemaTwo()
    {
        using var dir = new TempDir();
        // The trailing comma is tolerated, and the numeric accent 4 loads as Vermilion.
        const string old = """{ "schemaVersion": 1, "appearance": { "accent": 4 }, }""";
        File.WriteAllText(dir["settings.json"], old);

        var result = new SettingsStore(dir["settings.json"]).Load();

        Assert.Equal((1, null), (result.FileVersion, result.Problem));
        // Migration sets FirstRunCompleted and raises SchemaVersion to 2. The unmigrated text is
        // kept in the backup file.
        Assert.True(result.Settings.Startup.FirstRunCompleted);
        Assert.Equal(2, result.Settings.SchemaVersion);
        Assert.Equal(AccentColor.Vermilion, result.Settings.Appearance.Accent);
        Assert.Equal(old, File.ReadAllText(result.BackupPath!));
    }

    [Fact]
    public void HandEditedNonIntSchemaVersionLoadsAsSchemaOne()
    {
        using var dir = new TempDir();
        // A non-integer schemaVersion is read as 1 rather than reported as a problem.
        File.WriteAllText(dir["settings.json"], """{ "schemaVersion": 1.5 }""");

        var result = new SettingsStore(dir["settings.json"]).Load();

        Assert.Equal((1, null), (result.FileVersion, result.Problem));
    }

    [Fact]
    public void ResetAndRestoreKeepWhatBelongsToThisPc()
    {
        var s = new AppSettings();
        s.Appearance.Accent = AccentColor.Ochre;
        s.Notifications.DoNotDisturb = true;
        s.Startup.CloseAction = CloseAction.Quit;
        s.Startup.FirstRunCompleted = true;
        s.Window.IsMaximized = true;
        s.Plugins.Folder = "/mine";

        // ResetToDefaults resets the accent and close action but keeps do-not-disturb, first-run
        // and window state.
        s.ResetToDefaults();
        Assert.Equal(AccentColor.Cobalt, s.Appearance.Accent);
        Assert.Equal(CloseAction.MinimizeToTray, s.Startup.CloseAction);
        Assert.True(s.Notifications.DoNotDisturb && s.Startup.FirstRunCompleted && s.Window.IsMaximized);

        var backup = new AppSettings();
        backup.Appearance.Accent = AccentColor.Phthalo;
        backup.Plugins.Folder = "/elsewhere";
        backup.Plugins.SafeMode = true;
        backup.Startup.Language = "fr";
        // RestoreFrom takes the accent, safe mode and language from the backup but keeps this
        // machine's plugin folder, first-run and window state. Adding to the backup's NavOrder
        // afterwards does not reach s, so the two do not share that list.
        s.RestoreFrom(backup);
        backup.Plugins.NavOrder.Add("later");

        Assert.Equal(AccentColor.Phthalo, s.Appearance.Accent);
        Assert.Equal(("/mine", true), (s.Plugins.Folder, s.Plugins.SafeMode));
        Assert.Equal("fr", s.Startup.Language);
        Assert.True(s.Startup.FirstRunCompleted && s.Window.IsMaximized);
        Assert.Empty(s.Plugins.NavOrder);
    }

    [Fact]
    public void UpgradePlanResumesRetriesAndFinishes()
    {
        var u = new UpgradeSettings();
        // Begin queues the three tools in the given order, so NextTool starts with a.
        UpgradePlan.Begin(u, [("a", "A"), ("b", "B"), ("c", "C")], startWithWindows: true);
        Assert.Equal(("a", 0), (UpgradePlan.NextTool(u), UpgradePlan.Percent(u)));

        u.Steps["a"] = UpgradeToolStep.Imported;
        u.Steps["b"] = UpgradeToolStep.Failed;
        u.Steps["c"] = UpgradeToolStep.Importing;
        UpgradePlan.Resume(u); // only Imported is terminal: the failed and the cut-off tool run again
        Assert.Equal((UpgradeToolStep.Imported, UpgradeToolStep.Queued, UpgradeToolStep.Queued), (u.Steps["a"], u.Steps["b"], u.Steps["c"]));
        Assert.Equal("b", UpgradePlan.NextTool(u));

        u.Steps["b"] = UpgradeToolStep.Failed;
        u.Steps["c"] = UpgradeToolStep.Imported;
        // Progress is 60 here and 100 once startup and the removal decision are settled, so a
        // failed tool still counts toward progress.
        Assert.Equal(60, UpgradePlan.Percent(u));
        Assert.False(UpgradePlan.Finished(u)); // startup step still pending
        u.StartWithWindowsDone = true;
        u.Remove5 = UpgradePlan.RemoveDecision(u);
        // With b failed, RemoveDecision yields Held, and the plan counts as finished.
        Assert.Equal(UpgradeRemoveStep.Held, u.Remove5);
        Assert.True(UpgradePlan.Finished(u));
        Assert.Equal(100, UpgradePlan.Percent(u));

        // Retrying a tool queues it again and puts the removal step back to Queued, so the plan is
        // unfinished again.
        UpgradePlan.Retry(u, "b");
        Assert.Equal((UpgradeRemoveStep.Queued, "b"), (u.Remove5, UpgradePlan.NextTool(u)));
        Assert.False(UpgradePlan.Finished(u));
    }
}

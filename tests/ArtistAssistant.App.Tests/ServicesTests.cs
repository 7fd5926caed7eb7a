/*
 * Checks settings, localisation, backup and command-line services against a temporary folder that
 * each test instance owns. A settings update must raise Changed with the old and new values and
 * reach the file, and a failed save must keep the in-memory value. A backup import must restore
 * settings at once but leave plugin data until BackupArchive.ApplyPendingRestore runs. A file that
 * is not a zip must be refused without staging anything. The private Feedback fake records every
 * dialog and banner the backup service raises, so those tests can check what the user was shown.
 */
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Backup;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging.Abstractions;

public sealed class ServicesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own temp folder, and
    /// Dispose deletes it with everything inside.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("aa-app-").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// Two services built over the same path share the file, so a second one reads back what the
    /// first saved.
    /// </summary>
    private SettingsService Settings(string file) => new(new SettingsStore(file), NullLogger<SettingsService>.Instance);

    [Fact]
    public void AnUpdateIsSavedAndRaisesChangedWithBothValues()
    {
        var file = Path.Combine(_root, "settings.json");
        var settings = Settings(file);
        SettingsChangedEventArgs? seen = null;
        settings.Changed += (_, e) => seen = e;

        settings.Update(s => s.Appearance.Accent = AccentColor.Vermilion);

        // Cobalt is what Previous must hold because no settings file existed before this update.
        Assert.Equal(AccentColor.Cobalt, seen!.Previous.Appearance.Accent);
        Assert.Equal(AccentColor.Vermilion, seen.Current.Appearance.Accent);
        // A fresh service over the same file still sees Vermilion, so Update must have written the
        // change to disk.
        Assert.Equal(AccentColor.Vermilion, Settings(file).Current.Appearance.Accent);
    }

    /// <summary>
    /// A lookup that finds no string returns the key itself.
    /// </summary>
    [Fact]
    public void AMissingStringComesBackAsItsOwnKey() =>
        Assert.Equal("Upgrade_Brings_NoSuchTool", Loc.Get("Upgrade_Brings_NoSuchTool"));

    [Fact]
    public void ASaveThatFailsRaisesSaveFailedAndKeepsTheValues()
    {
        // A plain file stands where the settings folder should be, so any attempt to write
        // settings.json beneath it fails with an IOException.
        var blocker = Path.Combine(_root, "not-a-folder");
        File.WriteAllText(blocker, "");
        var settings = Settings(Path.Combine(blocker, "settings.json"));
        Exception? failure = null;
        settings.SaveFailed += (_, ex) => failure = ex;

        settings.Update(s => s.Notifications.DoNotDisturb = true);

        Assert.IsAssignableFrom<IOException>(failure);
        // The failed save is reported through SaveFailed only; the updated value stays in Current.
        Assert.True(settings.Current.Notifications.DoNotDisturb);
    }

    [Fact]
    public async Task ABackupExportedThenImportedRestoresSettingsNowAndPluginDataAtTheNextStart()
    {
        var paths = new AppPaths(Path.Combine(_root, "data"));
        paths.EnsureCreated();
        var notes = Path.Combine(paths.PluginDataFolder, "notes", "session.json");
        Directory.CreateDirectory(Path.GetDirectoryName(notes)!);
        File.WriteAllText(notes, "before");
        var settings = Settings(paths.SettingsFile);
        settings.Update(s => s.Appearance.Accent = AccentColor.Ochre);
        var feedback = new Feedback("import");
        // Building the window throws, so the test also proves that export and import never touch
        // the window.
        var backup = new BackupService(paths, settings, feedback, new Lazy<IAppWindow>(() => throw new InvalidOperationException()),
            NullLogger<BackupService>.Instance);
        var file = Path.Combine(_root, "backup" + BackupArchive.Extension);

        Assert.True(await backup.ExportToAsync(file));
        // Settings and plugin data both change after the export, so the import has something to
        // restore in each.
        settings.Update(s => s.Appearance.Accent = AccentColor.Phthalo);
        File.WriteAllText(notes, "after");
        Assert.True(await backup.ImportFromAsync(file));

        Assert.Equal(AccentColor.Ochre, settings.Current.Appearance.Accent);
        // Right after import the plugin file still holds the changed text; the archived copy is
        // only staged, and the RestartRequired banner asks for a restart.
        Assert.Equal("after", File.ReadAllText(notes));
        Assert.Equal([BannerKind.RestartRequired], feedback.Banners);
        // Applying the staged restore, as the next start would, brings back the exported plugin
        // file.
        BackupArchive.ApplyPendingRestore(paths);
        Assert.Equal("before", File.ReadAllText(notes));
    }

    [Fact]
    public async Task AFileThatIsNoBackupIsRefusedAndNothingChanges()
    {
        var paths = new AppPaths(Path.Combine(_root, "data"));
        var settings = Settings(paths.SettingsFile);
        // The fake answers "import" to any dialog that offers a button with that id.
        var feedback = new Feedback("import");
        var backup = new BackupService(paths, settings, feedback, new Lazy<IAppWindow>(() => throw new InvalidOperationException()),
            NullLogger<BackupService>.Instance);
        var file = Path.Combine(_root, "junk" + BackupArchive.Extension);
        File.WriteAllText(file, "not a zip");

        Assert.False(await backup.ImportFromAsync(file));

        // Exactly one dialog reports the bad file, and no pending-restore folder is created.
        Assert.Single(feedback.Dialogs);
        Assert.False(Directory.Exists(BackupArchive.PendingRestoreFolder(paths)));
    }

    [Fact]
    public void StartupOptionsReadOnlyTheirOwnSwitches()
    {
        // The value after --restart-wait is read as a process id, and "brush.aaplugin" becomes a
        // file. The value after --plugin-check is not added to Files, and DataRoot stays null even
        // though --data-root is given.
        var options = StartupOptions.Parse(["--minimized", "--restart-wait", "42", "brush.aaplugin", "--plugin-check", "x.aaplugin", "--data-root", "d"]);

        Assert.True(options.Minimized);
        Assert.Equal(42, options.RestartWaitPid);
        // Files are made absolute with Path.GetFullPath against the current directory.
        Assert.Equal([Path.GetFullPath("brush.aaplugin")], options.Files);
        Assert.Null(options.DataRoot);
        // A value after --restart-wait that is not a number gives a null id rather than an
        // exception.
        Assert.Null(StartupOptions.Parse(["--restart-wait", "soon"]).RestartWaitPid);
    }

    [Fact]
    public void ARedirectedCommandLineSplitsOnSpacesOutsideQuotes()
        => Assert.Equal(["--minimized", @"C:\My Plugins\brush.aaplugin", ""],
            SingleInstance.SplitCommandLine(@"  --minimized   ""C:\My Plugins\brush.aaplugin"" """" "));

    /// <summary>Records what the services ask of the user, and answers every dialog with one button.</summary>
    private sealed class Feedback(string answer) : IFeedbackService
    {
        public List<DialogSpec> Dialogs { get; } = [];
        public List<BannerKind> Banners { get; } = [];

        public Task<DialogResult> ShowDialogAsync(DialogSpec spec)
        {
            Dialogs.Add(spec);
            // The result carries the preset answer only when one of spec.Buttons has that Id; a
            // dialog with no buttons or without that id gets null.
            return Task.FromResult(new DialogResult(spec.Buttons?.Any(b => b.Id == answer) == true ? answer : null));
        }

        public IDisposable ShowBanner(BannerKind kind, string version = null!, Action restart = null!)
        {
            Banners.Add(kind);
            // A MemoryStream serves as a throwaway IDisposable handle for the banner.
            return new MemoryStream();
        }

        public void Toast(Severity severity, string title, string message = null!, FeedbackAction action = null!) { }
        public void Notify(Severity severity, string title, string message = null!, FeedbackAction action = null!,
            string sourcePluginId = null!, string actionRoute = null!) { }
        public IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message = null!,
            FeedbackAction action = null!) => new MemoryStream();
        public IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message,
            IReadOnlyList<FeedbackAction> actions) => new MemoryStream();
    }
}

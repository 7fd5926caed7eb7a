/*
 * Exercises the backup archive from export through reading, staging and applying plugin data, and
 * checks that foreign or tampered archives are refused. Restoring plugin data happens in two
 * phases. StagePluginData only prepares the data, and ApplyPendingRestore, run against the same
 * AppPaths, moves it into place. So the first test checks that the target is unchanged between
 * those two calls.
 */
using System.IO.Compression;
using ArtistAssistant.Core.Backup;
using ArtistAssistant.Core.Settings;

namespace ArtistAssistant.Core.Tests;

public class BackupTests
{
    /// <summary>
    /// Creates any missing parent folders first, so files can go under a plugin data folder that
    /// EnsureCreated was never called for, as with the second AppPaths below.
    /// </summary>
    static void Write(string folder, string relative, string text)
    {
        var path = Path.Combine(folder, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, text);
    }

    [Fact]
    public void BackupRoundTripsSettingsAndPluginData()
    {
        using var dir = new TempDir();
        var mine = new AppPaths(dir["mine"]);
        mine.EnsureCreated();
        Write(mine.PluginDataFolder, "com.example.notes/notes/a.md", "hello");
        // A .tmp file in the source data; the restored copy must not contain it.
        Write(mine.PluginDataFolder, "com.example.notes/save.tmp", "scrap");
        var settings = new AppSettings();
        settings.Appearance.Accent = AccentColor.Vermilion;
        var file = dir["b" + BackupArchive.Extension];

        BackupArchive.Export(mine, settings, file, "6.1.0");
        var contents = BackupArchive.Read(file)!;
        Assert.Equal(AccentColor.Vermilion, contents.Settings.Appearance.Accent);
        Assert.Equal(["com.example.notes"], contents.PluginIds);
        Assert.Equal("6.1.0", contents.AppVersion);

        var other = new AppPaths(dir["other"]);
        // The restore target already holds data for one plugin that the backup also has, and for
        // one plugin the backup lacks.
        Write(other.PluginDataFolder, "com.example.notes/old.md", "old");
        Write(other.PluginDataFolder, "com.example.keep/k.md", "kept");
        Assert.True(BackupArchive.StagePluginData(file, other));
        Assert.False(File.Exists(Path.Combine(other.PluginDataFolder, "com.example.notes/notes/a.md"))); // waits for a restart
        BackupArchive.ApplyPendingRestore(other);

        Assert.Equal("hello", File.ReadAllText(Path.Combine(other.PluginDataFolder, "com.example.notes/notes/a.md")));
        // The backed-up plugin's folder is replaced as a whole, so its old file is gone, while the
        // plugin absent from the backup keeps its data.
        Assert.False(File.Exists(Path.Combine(other.PluginDataFolder, "com.example.notes/old.md")));
        Assert.False(File.Exists(Path.Combine(other.PluginDataFolder, "com.example.notes/save.tmp")));
        Assert.Equal("kept", File.ReadAllText(Path.Combine(other.PluginDataFolder, "com.example.keep/k.md")));
        Assert.False(Directory.Exists(BackupArchive.PendingRestoreFolder(other)));
    }

    [Fact]
    public void ForeignOrUnsafeBackupsAreRefused()
    {
        using var dir = new TempDir();
        var paths = new AppPaths(dir["root"]);
        var file = dir["b.aabackup"];
        BackupArchive.Export(paths, new AppSettings(), file, "6.1.0");
        Assert.False(BackupArchive.StagePluginData(file, paths)); // no plugin data

        // An entry whose name climbs out of the plugin-data folder makes both reading and staging
        // reject the archive, and the check after them confirms nothing landed above the root.
        using (var zip = ZipFile.Open(file, ZipArchiveMode.Update)) zip.CreateEntry("plugin-data/../../evil.txt");
        Assert.Equal(BackupProblem.Damaged, Assert.Throws<BackupException>(() => BackupArchive.Read(file)).Problem);
        Assert.Throws<BackupException>(() => BackupArchive.StagePluginData(file, paths));
        Assert.False(File.Exists(Path.Combine(paths.Root, "evil.txt")));

        var plugin = Pkg.Build(dir["p.aaplugin"], Pkg.Manifest());
        Assert.Equal(BackupProblem.NotABackup, Assert.Throws<BackupException>(() => BackupArchive.Read(plugin)).Problem);
    }
}

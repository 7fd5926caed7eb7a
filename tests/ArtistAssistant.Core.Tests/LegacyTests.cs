/*
 * Builds a FiveX-style folder holding a tracker file, a moodboard plugin folder with an empty
 * subfolder, and a settings file, then checks that the folder is located, scanned and copied.
 * FiveXFolder.For honours the folder named by TestFolderVariable. The variable is put back in
 * finally, so the rest of the process sees it unchanged. CopyPaths copies only relative paths that
 * resolve inside the folder.
 */
using ArtistAssistant.Core.Legacy;

namespace ArtistAssistant.Core.Tests;

public class LegacyTests
{
    [Fact]
    public void FiveXFolderIsFoundScannedAndCopied()
    {
        using var dir = new TempDir();
        var five = dir["five"];
        Directory.CreateDirectory(Path.Combine(five, "WorkTracker"));
        File.WriteAllText(Path.Combine(five, "WorkTracker", "tracker_data.json"), "{}");
        Directory.CreateDirectory(Path.Combine(five, "PluginData", "moodboard", "empty"));
        File.WriteAllText(Path.Combine(five, "PluginData", "moodboard", "board.json"), "[1]");
        File.WriteAllText(Path.Combine(five, "app_settings.json"), """{ "RunAtStartup": true }""");

        var before = Environment.GetEnvironmentVariable(FiveXFolder.TestFolderVariable);
        Environment.SetEnvironmentVariable(FiveXFolder.TestFolderVariable, five);
        try { Assert.Equal(five, FiveXFolder.For(dir["data"])); }
        finally { Environment.SetEnvironmentVariable(FiveXFolder.TestFolderVariable, before); }

        var scan = FiveXTools.Scan(five, dir["tmp"]);
        Assert.True(scan.RunAtStartup);
        // The WorkTracker folder and the moodboard plugin data each yield a tool, in this order.
        Assert.Equal(["WorkTracker", "Moodboard"], scan.Tools);
        Assert.Empty(Directory.EnumerateFiles(dir["tmp"])); // the temporary copy went when it was closed
        Assert.Same(FiveXScan.Nothing, FiveXTools.Scan(dir["absent"], dir["tmp"]));

        // Resolve returns null both for a relative path that climbs out of the folder and for an
        // absolute path elsewhere.
        Assert.Null(FiveXFolder.Resolve(five, "../five-old/x"));
        Assert.Null(FiveXFolder.Resolve(five, Path.GetFullPath("/etc/passwd")));
        // Two of the three paths exist. The missing Almanac is skipped rather than failing, so the
        // count is 2. A folder is copied together with its empty subfolder.
        Assert.Equal(2, LegacyCopy.CopyPaths(five, ["WorkTracker/tracker_data.json", "PluginData/moodboard", "Almanac"], dir["copy"]));
        Assert.Equal("[1]", File.ReadAllText(Path.Combine(dir["copy"], "PluginData", "moodboard", "board.json")));
        Assert.True(Directory.Exists(Path.Combine(dir["copy"], "PluginData", "moodboard", "empty")));
        Assert.True(File.Exists(Path.Combine(dir["copy"], "WorkTracker", "tracker_data.json")));
        Assert.Throws<ArgumentException>(() => LegacyCopy.CopyPaths(five, ["../outside"], dir["copy"]));
    }
}

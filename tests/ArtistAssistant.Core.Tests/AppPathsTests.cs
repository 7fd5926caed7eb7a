/*
 * Checks that AppPaths creates its folders under the given root, and that a SessionMarker left
 * without End makes the next start report that the previous session ended badly.
 */
namespace ArtistAssistant.Core.Tests;

public class AppPathsTests
{
    [Fact]
    public void FoldersAreCreatedAndACrashIsNoticedAtTheNextStart()
    {
        using var dir = new TempDir();
        var paths = new AppPaths(dir["root"], " ");
        paths.EnsureCreated();
        Assert.True(Directory.Exists(paths.LogsFolder));
        Assert.Equal(Path.Combine(dir["root"], "plugins"), paths.PluginsFolder);

        var first = new SessionMarker(paths.SessionLock);
        first.Start();
        Assert.False(first.PreviousSessionEndedBadly);

        // The first marker never called End, so this start sees the previous session as ended
        // badly.
        var afterCrash = new SessionMarker(paths.SessionLock);
        afterCrash.Start();
        Assert.True(afterCrash.PreviousSessionEndedBadly);
        afterCrash.End();
        // A second End after the first must not throw.
        afterCrash.End();

        var clean = new SessionMarker(paths.SessionLock);
        clean.Start();
        // After a clean End, the next start reports no problem.
        Assert.False(clean.PreviousSessionEndedBadly);
    }
}

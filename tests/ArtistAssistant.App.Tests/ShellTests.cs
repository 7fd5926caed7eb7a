/*
 * Tests shell logic that needs no window. CommandPalette.Match must order a fixed four-command
 * catalog for blank and typed queries. BadgeService must pick taskbar and tray icons from
 * settings, notification count and its own flags, and raise Changed only on real changes.
 * NotificationCenter.FormatTime must format a notification time relative to a fixed "now".
 */
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Notifications;
using ArtistAssistant.Core.Settings;
using Microsoft.Extensions.Logging.Abstractions;

public sealed class ShellTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("aa-shell-").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// Each command uses its label for its first two arguments, with group "g" and a no-op action,
    /// so only the labels affect matching.
    /// </summary>
    private static readonly PaletteCommand[] Catalog = [.. new[] { "Open settings", "Reopen last plugin", "Install plugin", "Toggle do not disturb" }
        .Select(label => new PaletteCommand(label, label, "g", "", () => Task.CompletedTask))];

    private static string[] Labels(List<PaletteCommand> shown) => [.. shown.Select(c => c.Label)];

    [Fact]
    public void ABlankQueryListsRecentCommandsFirstThenTheCatalogInOrder()
    {
        // A whitespace-only query counts as blank: the recent commands come first in the order
        // given, then the rest of the catalog in catalog order without repeats.
        Assert.Equal(["Toggle do not disturb", "Reopen last plugin", "Open settings", "Install plugin"],
            Labels(CommandPalette.Match(Catalog, "  ", ["Toggle do not disturb", "Reopen last plugin"])));
    }

    [Fact]
    public void ATypedQueryRanksSubstringHitsByPositionThenFuzzyHitsAndDropsTheRest()
    {
        // Matching ignores case, and "open" at index 0 of "Open settings" ranks ahead of index 2
        // in "Reopen last plugin".
        Assert.Equal(["Open settings", "Reopen last plugin"], Labels(CommandPalette.Match(Catalog, "OPEN", [])));
        // "ins" is a substring of "Install plugin" and only a subsequence of "Open settings".
        Assert.Equal(["Install plugin", "Open settings"], Labels(CommandPalette.Match(Catalog, "ins", [])));
        // A query that is neither a substring nor a subsequence of any label returns nothing.
        Assert.Empty(CommandPalette.Match(Catalog, "xyz", []));
    }

    [Fact]
    public void TheBadgesFollowTheirPrioritiesAndDoNotDisturbDiffersBetweenTaskbarAndTray()
    {
        var settings = new SettingsService(new SettingsStore(Path.Combine(_root, "settings.json")), NullLogger<SettingsService>.Instance);
        var store = new NotificationStore(Path.Combine(_root, "notifications.json"));
        var badges = new BadgeService(settings, store);
        var raised = 0;
        badges.Changed += (_, _) => raised++;
        (string?, string) Icons() => (badges.Taskbar.IconFile, badges.Tray.IconFile);

        // The icons rise in priority step by step. Attention alone puts a dot on the taskbar only,
        // and one unread gives count-1 with the unread tray icon. Ten unread gives 9plus, and
        // do-not-disturb clears the taskbar overlay. Safe mode overrides do-not-disturb with the
        // warning icons, and a plugin problem overrides those with the error icons.
        Assert.Equal((null, "tray-normal.ico"), Icons());
        badges.Attention = true;
        Assert.Equal(("overlay-dot.ico", "tray-normal.ico"), Icons());
        store.Add(new NotificationRecord { Title = "a", Message = "m" });
        Assert.Equal(("overlay-count-1.ico", "tray-unread.ico"), Icons());
        for (var i = 0; i < 9; i++) store.Add(new NotificationRecord { Title = "a", Message = "m" });
        Assert.Equal(("overlay-count-9plus.ico", "tray-unread.ico"), Icons());
        settings.Update(s => s.Notifications.DoNotDisturb = true);
        Assert.Equal((null, "tray-dnd.ico"), Icons());
        settings.Update(s => s.Plugins.SafeMode = true);
        Assert.Equal(("overlay-warning.ico", "tray-warning.ico"), Icons());
        badges.PluginProblem = true;
        Assert.Equal(("overlay-error.ico", "tray-error.ico"), Icons());

        // Changed must not fire for a setting unrelated to badges, or for setting PluginProblem to
        // the value it already holds.
        raised = 0;
        settings.Update(s => s.Appearance.Accent = AccentColor.Ochre);
        badges.PluginProblem = true;
        Assert.Equal(0, raised);
    }

    [Fact]
    public void NotificationTimesShowTheClockTheWeekdayOrTheDatePinnedToEnUs()
    {
        // "now" is Friday 14 March 2025 15:30. The same day shows the 24-hour time, 11 March
        // (three days back) shows the weekday and time, and 7 March shows day, month and time, all
        // with English abbreviations.
        var now = new DateTimeOffset(new DateTime(2025, 3, 14, 15, 30, 0, DateTimeKind.Local));
        DateTimeOffset At(int day, int hour) => new(new DateTime(2025, 3, day, hour, 5, 0, DateTimeKind.Local));

        Assert.Equal("09:05", NotificationCenter.FormatTime(At(14, 9), now));
        Assert.Equal("Tue 09:05", NotificationCenter.FormatTime(At(11, 9), now));
        Assert.Equal("7 Mar 21:05", NotificationCenter.FormatTime(At(7, 21), now));
    }
}

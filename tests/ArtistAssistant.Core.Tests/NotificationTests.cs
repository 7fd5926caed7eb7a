/*
 * Checks the notification store's add, mark-read, remove, restore and clear operations, the
 * Changed events they raise and persistence to its JSON file. It also checks that unreadable
 * history is moved aside, and which bucket RelativeTime.Describe puts an age in.
 */
using ArtistAssistant.Core.Notifications;

namespace ArtistAssistant.Core.Tests;

public class NotificationTests
{
    [Fact]
    public void NotificationsAreAddedReadRemovedRestoredAndKept()
    {
        using var dir = new TempDir();
        var store = new NotificationStore(dir["notifications.json"]);
        var changes = 0;
        store.Changed += (_, _) => changes++;
        var older = new NotificationRecord { Time = DateTimeOffset.Now.AddMinutes(-2) };
        var newer = new NotificationRecord { Severity = NotificationSeverity.Error };

        store.Add(older);
        store.Add(newer);
        store.MarkRead(older.Id);
        store.MarkRead(older.Id);
        // Marking the same record read twice raises Changed only once. Two adds plus one real
        // change give 3, and only the error stays unread.
        Assert.Equal((1, 3), (store.UnreadCount, changes));

        // Remove hands back the record with its position so Restore can put it back. A second
        // Remove yields null, and a second Restore of the same record adds no duplicate.
        var (record, index) = store.Remove(newer.Id)!.Value;
        Assert.Null(store.Remove(newer.Id));
        store.Restore(record, index);
        store.Restore(record, index);
        Assert.Equal([newer.Id, older.Id], store.Items.Select(n => n.Id));

        var cleared = store.Clear();
        Assert.Empty(store.Items);
        store.RestoreAll(cleared);

        // A fresh store on the same file sees the restored list with the read flag and severity
        // intact, so RestoreAll and the earlier changes reached disk.
        var reloaded = new NotificationStore(dir["notifications.json"]);
        Assert.Equal([newer.Id, older.Id], reloaded.Items.Select(n => n.Id));
        Assert.Equal((true, NotificationSeverity.Error), (reloaded.Items[1].Read, reloaded.Items[0].Severity));
    }

    [Fact]
    public void DamagedHistoryIsSetAside()
    {
        using var dir = new TempDir();
        var file = dir["notifications.json"];
        File.WriteAllText(file, "[{ broken");
        var store = new NotificationStore(file);
        Assert.Empty(store.Items);
        Assert.Equal("[{ broken", File.ReadAllText(file + ".damaged"));
    }

    [Theory]
    [InlineData(0.5, RelativeTimeKind.JustNow, 0)]
    [InlineData(59.9, RelativeTimeKind.MinutesAgo, 59)]
    [InlineData(5 * 60, RelativeTimeKind.Today, 0)]
    [InlineData(24 * 60, RelativeTimeKind.Yesterday, 0)]
    [InlineData(6 * 24 * 60, RelativeTimeKind.ThisWeek, 0)]
    [InlineData(7 * 24 * 60, RelativeTimeKind.Older, 0)]
    public void RelativeTimeSaysHowLongAgo(double minutesAgo, RelativeTimeKind kind, int minutes)
    {
        var now = new DateTimeOffset(new DateTime(2025, 6, 18, 15, 0, 0, DateTimeKind.Local));
        // The cases sit on boundaries: 59.9 minutes reports 59 whole minutes, and six days is
        // ThisWeek while exactly seven is Older.
        Assert.Equal((kind, minutes), RelativeTime.Describe(now.AddMinutes(-minutesAgo), now));
    }
}

using System;

namespace ArtistAssistant.Core.Notifications;

/// <summary>
/// How long ago something happened, said simply.
/// </summary>
public static class RelativeTime
{
    /// <summary>When something happened, said as one of a few human terms:
    /// "just now" / "12 minutes ago" / "Today" / "Yesterday" / "This week" / older.
    /// The minute count is only filled in for minutes ago.</summary>
    public static (RelativeTimeKind Kind, int Minutes) Describe(DateTimeOffset when, DateTimeOffset now)
    {
        // The age is measured on instants, but days are compared in local time, so a moment from
        // late last night can still read as Yesterday even when under an hour's difference is
        // caught first.
        var localWhen = when.ToLocalTime();
        var today = now.ToLocalTime().Date;
        var age = now - when;

        if (age < TimeSpan.FromMinutes(1))
        {
            return (RelativeTimeKind.JustNow, 0);
        }

        if (age < TimeSpan.FromMinutes(60))
        {
            // Truncated, so 59.9 minutes reads as 59.
            return (RelativeTimeKind.MinutesAgo, (int)age.TotalMinutes);
        }

        if (localWhen.Date == today)
        {
            return (RelativeTimeKind.Today, 0);
        }

        if (localWhen.Date == today.AddDays(-1))
        {
            return (RelativeTimeKind.Yesterday, 0);
        }

        // Six calendar days back from today still count; seven days back falls to Older.
        if (localWhen.Date > today.AddDays(-7))
        {
            return (RelativeTimeKind.ThisWeek, 0);
        }

        return (RelativeTimeKind.Older, 0);
    }
}

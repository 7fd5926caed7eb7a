namespace ArtistAssistant.Core.Notifications;

/// <summary>
/// Relative time of a notification, relative to "now" —
/// the UI layer looks up the current text for each value.
/// </summary>
public enum RelativeTimeKind
{
    /// <summary>
    /// Listed nearest to furthest in time. JustNow is zero and so is the default value.
    /// </summary>
    JustNow,
    MinutesAgo,
    Today,
    Yesterday,
    ThisWeek,
    Older,
}

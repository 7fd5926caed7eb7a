namespace ArtistAssistant.Core.Notifications;

/// <summary>
/// How urgent a notification is.
/// </summary>
public enum NotificationSeverity
{
    /// <summary>
    /// No explicit values are given, so members count from zero in this order, with Info as zero.
    /// </summary>
    Info,
    Success,
    Warning,
    Error,
}

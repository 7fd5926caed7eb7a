using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace ArtistAssistant.App.Controls;

public sealed class NotificationItem
{
    public required Core.Notifications.NotificationRecord Record { get; init; }
    /// <summary>
    /// Severity is converted to the Sdk type on each read, not stored.
    /// </summary>
    public Sdk.Severity Severity => SeverityMap.ToSdk(Record.Severity);
    public string Title => Record.Title;
    public string Message => Record.Message ?? "";
    /// <summary>
    /// Collapsing the message when it is null or empty keeps empty space out of the notification
    /// entry.
    /// </summary>
    public Visibility MessageVisibility => string.IsNullOrEmpty(Record.Message) ? Visibility.Collapsed : Visibility.Visible;
    public Visibility UnreadVisibility => Record.Read ? Visibility.Collapsed : Visibility.Visible;
    public required string TimeText { get; init; }
    public required Brush Background { get; init; }
    public string AccessibleName =>
        $"{(Record.Read ? "" : Loc.Get("NotificationCenter_UnreadPrefix") + " ")}{Title}. {Message} {TimeText}".Trim();
    public string RemoveName => Loc.Get("NotificationCenter_Remove");
}

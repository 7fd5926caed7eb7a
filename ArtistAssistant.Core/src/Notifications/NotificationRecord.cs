using System;

namespace ArtistAssistant.Core.Notifications;

/// <summary>
/// A notification shown to the user.
/// </summary>
public sealed class NotificationRecord
{
    /// <summary>
    /// A new record gets a random Id. Deserialization overwrites it when the stored data carries
    /// one.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public NotificationSeverity Severity { get; set; }
    public string Title { get; set; } = "";
    /// <summary>
    /// Unlike Title, this has no default, so it stays null until it is set.
    /// </summary>
    public string Message { get; set; }
    /// <summary>
    /// Local time with its offset, taken when the record is created.
    /// </summary>
    public DateTimeOffset Time { get; set; } = DateTimeOffset.Now;
    public bool Read { get; set; }

    /// <summary>
    /// The plugin that raised this notification, for plugin notifications —
    /// null for host ones.
    /// </summary>
    public string? SourcePluginId { get; set; }

    /// <summary>
    /// Optional button on the card: its label and the route it opens.
    /// </summary>
    public string? ActionLabel { get; set; }
    /// <summary>
    /// ActionLabel and ActionRoute are separate properties, and nothing here requires both to be
    /// set together.
    /// </summary>
    public string? ActionRoute { get; set; }
}

using ArtistAssistant.Plugins.Notes.Text;

namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>A note's text kept in the archive (its text sits in a file of its own, named by Id). Pending = awaiting
/// an answer in the offer shown at start.</summary>
public sealed class KeptNote
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Title { get; set; } = "";
    public string? FilePath { get; set; }
    public TextEncodingKind Encoding { get; set; }
    public LineEnding LineEnding { get; set; }
    public KeptReason Reason { get; set; }
    public DateTimeOffset KeptAt { get; set; }
    public bool Pending { get; set; }
}

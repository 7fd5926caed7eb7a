using ArtistAssistant.Plugins.Notes.Text;

namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>The persisted session snapshot (document model): every open tab in order, the active one, the text
/// zoom — so the next launch puts back exactly what was open. Version says whether the schema can be trusted.</summary>
internal sealed class SessionState
{
    /// <summary>
    /// Defaults to 1 for a fresh snapshot, and is read to decide whether the stored schema can be
    /// trusted.
    /// </summary>
    public int Version { get; set; } = 1;
    /// <summary>
    /// Null when no tab is active; otherwise it should match one Documents entry's Id.
    /// </summary>
    public Guid? ActiveId { get; set; }
    /// <summary>
    /// Text zoom as a percentage, where 100 is unscaled.
    /// </summary>
    public int Zoom { get; set; } = 100;
    /// <summary>
    /// List order is tab order.
    /// </summary>
    public List<SessionDocument> Documents { get; set; } = new();
}

/// <summary>One document's persisted state; <see cref="FilePath"/> is null for an Untitled tab (the title's number
/// survives via <see cref="UntitledNumber"/> so "Untitled 3" keeps its number and the counter never collides).</summary>
internal sealed class SessionDocument
{
    public Guid Id { get; set; }
    public string? FilePath { get; set; }
    /// <summary>
    /// Meaningful only while FilePath is null.
    /// </summary>
    public int UntitledNumber { get; set; }
    public TextEncodingKind Encoding { get; set; }
    public LineEnding LineEnding { get; set; }
    public bool IsDirty { get; set; }
    public DateTimeOffset LastEdited { get; set; }
    /// <summary>
    /// Character offset handed back to IEditorSurface.Load on restore.
    /// </summary>
    public int Caret { get; set; }
    // The file's identity at the last sync — a cheap pre-load gate; the hash is the authoritative check.
    public DateTime? StampUtc { get; set; }
    /// <summary>
    /// Null when the document has never been synced to a file.
    /// </summary>
    public long? StampLength { get; set; }
}

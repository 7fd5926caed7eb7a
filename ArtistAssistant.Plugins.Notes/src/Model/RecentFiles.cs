namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>The persisted most-recently-opened list (document model) — absolute paths, newest first.</summary>
public sealed class RecentFiles
{
    /// <summary>
    /// Newest path sits at index 0. The setter lets a deserializer replace the whole list.
    /// </summary>
    public List<string> Paths { get; set; } = new();
}

namespace ArtistAssistant.Plugins.Notes.Text;

/// <summary>A file's line-ending convention (document model).</summary>
public enum LineEnding { CrLf, Lf, Cr }

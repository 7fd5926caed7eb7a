using ArtistAssistant.Plugins.Notes.Text;

namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>One tab's document: its text, the file it belongs to (none while Untitled), how that file is written, and
/// its modified and on-disk state.</summary>
public sealed class NoteDocument
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Text { get; set; } = "";
    public string? FilePath { get; set; }
    public string FileName => Path.GetFileName(FilePath) ?? "";
    public bool IsUntitled => FilePath is null;
    /// <summary>The number in "Untitled 2"; 0 once the note has a file.</summary>
    public int UntitledNumber { get; set; }
    public TextEncodingKind Encoding { get; set; } = TextEncodingKind.Utf8;
    public LineEnding LineEnding { get; set; }
    public bool IsDirty { get; set; }
    public DateTimeOffset LastEdited { get; set; }
    public int Caret { get; set; }
    /// <summary>The file as it was when last read or written.</summary>
    public FileStamp? DiskStamp { get; set; }
    public bool ChangedOnDisk { get; set; }
    /// <summary>An untitled tab never edited: it can be reused or replaced without losing anything.</summary>
    public bool IsPristine => IsUntitled && !IsDirty && Text.Length == 0;
}

using System.Text.Json;
using ArtistAssistant.Plugins.Notes.Text;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>The kept notes: text that left the editor without going to a file, one text file each beside an index
/// (archive.json) that also remembers whether 5.x's note was offered.</summary>
public sealed class NoteArchive
{
    private readonly string _folder;
    private readonly ILogger _logger;
    private readonly List<KeptNote> _notes = [];
    private bool _fiveXOffered;

    public NoteArchive(string folder, ILogger logger)
    {
        _folder = folder;
        _logger = logger;
        try
        {
            if (File.Exists(IndexFile) && JsonSerializer.Deserialize<Index>(File.ReadAllText(IndexFile)) is { } index)
            {
                _notes.AddRange(index.Notes);
                _fiveXOffered = index.FiveXOffered;
            }
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            _logger.LogWarning(ex, "Notes archive index unreadable; starting empty");
        }
    }

    public IReadOnlyList<KeptNote> Notes => _notes;

    public bool FiveXOffered
    {
        get => _fiveXOffered;
        set { _fiveXOffered = value; Save(); }
    }

    private string IndexFile => Path.Combine(_folder, "archive.json");

    private string TextFile(KeptNote note) => Path.Combine(_folder, note.Id.ToString("N") + ".txt");

    /// <summary>Null when the text couldn't be written: nothing was kept.</summary>
    public KeptNote? Add(string title, string text, string? filePath, TextEncodingKind encoding, LineEnding lineEnding,
        KeptReason reason, bool pending)
    {
        KeptNote note = new()
        {
            Title = title, FilePath = filePath, Encoding = encoding, LineEnding = lineEnding,
            Reason = reason, KeptAt = DateTimeOffset.Now, Pending = pending
        };
        try
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(TextFile(note), text);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogError(ex, "Notes couldn't keep a note");
            return null;
        }
        _notes.Insert(0, note);
        Save();
        return note;
    }

    /// <summary>Null when the kept text is gone or unreadable.</summary>
    public string? ReadText(KeptNote note)
    {
        try { return File.ReadAllText(TextFile(note)); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogWarning(ex, "Notes couldn't read kept note {Id}", note.Id);
            return null;
        }
    }

    public void Remove(KeptNote note)
    {
        _notes.Remove(note);
        Delete(note);
        Save();
    }

    public void Clear()
    {
        foreach (KeptNote note in _notes) Delete(note);
        _notes.Clear();
        Save();
    }

    /// <summary>The offer is answered: the notes stay kept, no longer awaiting an answer.</summary>
    public void ClearPending()
    {
        foreach (KeptNote note in _notes) note.Pending = false;
        Save();
    }

    private void Delete(KeptNote note)
    {
        try { File.Delete(TextFile(note)); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogWarning(ex, "Notes couldn't delete kept note {Id}", note.Id);
        }
    }

    private void Save()
    {
        try
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(IndexFile, JsonSerializer.Serialize(new Index { Notes = _notes, FiveXOffered = _fiveXOffered }));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogError(ex, "Notes couldn't save its archive");
        }
    }

    private sealed class Index
    {
        public List<KeptNote> Notes { get; set; } = [];
        public bool FiveXOffered { get; set; }
    }
}

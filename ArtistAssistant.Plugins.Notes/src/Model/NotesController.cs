using System.Runtime.InteropServices;
using System.Text.Json;
using ArtistAssistant.Plugins.Notes.Text;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>
/// Notes' state, shared by its tabs and its views. Jobs: the tabs, the
/// file round-trips (through the codec), the session (written as the tabs
/// change, restored with the program), the zoom, the recent-files list,
/// and watching the open files for changes made out from under us.
/// </summary>
public sealed class NotesController : IDisposable
{
    public const string PageKey = "main";

    private const int MaxRecent = 10;

    // Files larger than this aren't opened.
    private const long MaxFileBytes = 50L * 1024 * 1024;

    // How long the text sits still before it's written down, and kept.
    private static readonly TimeSpan AutosaveDelay = TimeSpan.FromSeconds(2);

    private static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true
    };

    // The ANSI code page, used for files that aren't Unicode.
    [DllImport("kernel32.dll")]
    private static extern int GetACP();
    private readonly IPluginContext _context;

    // The live files, one watcher each, keyed by the tab, so they can be
    // paused while we write and let go.
    private readonly Dictionary<Guid, FileSystemWatcher> _watchers = new();
    private IDisposable? _autosaveTimer;
    private RecentFiles _recent = new();

    public List<NoteDocument> Documents { get; } = new();

    public NoteDocument? Active { get; private set; }

    /// <summary>
    /// The zoom, in whole percent. 100 is the font size.
    /// </summary>
    public int Zoom { get; private set; } = 100;

    public int AnsiCodePage { get; }

    public IReadOnlyList<string> RecentFiles => _recent.Paths;

    /// <summary>
    /// The Notes options, read each time they are used (a save, an
    /// autosave, a tab given its settings) rather than watched.
    /// </summary>
    public NotesOptions Options => NotesOptions.From(_context.Settings);

    public NoteArchive Archive { get; }

    /// <summary>
    /// Whether 5.x's note is there to import.
    /// </summary>
    public bool FiveXNoteAvailable { get; private set; }

    /// <summary>
    /// Whether the offer includes 5.x's note.
    /// </summary>
    public bool OfferFiveX { get; private set; }

    /// <summary>
    /// The kept notes still awaiting an answer.
    /// </summary>
    public IReadOnlyList<KeptNote> PendingKept =>
        [.. Archive.Notes.Where(n => n.Pending)];

    /// <summary>
    /// Whether there's an offer to show - 5.x's note, or a note left over
    /// from another session.
    /// </summary>
    public bool HasOffer => OfferFiveX || Archive.Notes.Any(n => n.Pending);

    /// <summary>
    /// Whether the offer has been shown this session.
    /// </summary>
    public bool OfferShown { get; set; }

    /// <summary>
    /// A Find request that hasn't been shown yet.
    /// </summary>
    public bool FindPending { get; set; }

    public event EventHandler<NoteDocument>? DocumentAdded;
    public event EventHandler<NoteDocument>? DocumentRemoved;
    public event EventHandler<NoteDocument>? ActiveChanged;

    /// <summary>
    /// The shown text changed as a whole, which takes the caret with it.
    /// </summary>
    public event EventHandler<NoteDocument>? TextReplaced;

    /// <summary>
    /// Modified, unmodified, changed on disk; the tab rereads it for the
    /// glyph and the close confirmation.
    /// </summary>
    public event EventHandler<NoteDocument>? DocumentChanged;

    public event EventHandler? RecentChanged;
    public event EventHandler? ZoomChanged;
    public event EventHandler? FindRequested;

    /// <summary>
    /// An option was changed on the page. Each tab is built when it's
    /// created, with the options it had then, so the change is carried to
    /// them from here.
    /// </summary>
    public event EventHandler? OptionsChanged;

    /// <summary>
    /// The archive's contents or the 5.x offer changed.
    /// </summary>
    public event EventHandler? ArchiveChanged;

    private string SessionFolder => Path.Combine(_context.Storage.DataFolder, "session");

    private string DraftsFolder => Path.Combine(SessionFolder, "drafts");

    private string SessionFile => Path.Combine(SessionFolder, "session.json");

    public NotesController(IPluginContext context)
    {
        _context = context;
        AnsiCodePage = GetACP();
        Archive = new NoteArchive(Path.Combine(context.Storage.DataFolder, "archive"),
            context.Logger);

        // Subscribed for the controller's lifetime; Dispose doesn't unsubscribe.
        context.Settings.Changed += (_, _) => OptionsChanged?.Invoke(this, EventArgs.Empty);
    }

    public IPluginContext Context => _context;

    /// <summary>
    /// Called once after construction: the recent list, the session (continued, or kept and
    /// cleared for a fresh start), the 5.x offer, and at least one tab.
    /// </summary>
    public void Load()
    {
        _recent = _context.Storage.GetSettings<RecentFiles>();
        // A fresh start whose notes can't all be kept continues the session instead.
        if (Options.ContinueSession || !KeepSession())
            RestoreSession();
        else
            ClearSession();
        FiveXNoteAvailable = ReadFiveXNote() is not null;
        OfferFiveX = FiveXNoteAvailable && !Archive.FiveXOffered;
        if (Documents.Count == 0)
            Add(NewUntitled());
    }

    /// <summary>
    /// 5.x's WorkTracker note, read from the legacy data. Null where there
    /// is none, or it couldn't be read - both are "no offer", with the log
    /// saying which.
    /// </summary>
    private (string Text, DateTime LastWrite)? ReadFiveXNote()
    {
        try
        {
            using Stream? stream = _context.LegacyData.OpenRead(@"WorkTracker\tracker_data.json");
            // Only a FileStream has a path to take the last-write time from; any other stream
            // counts as no note.
            return stream is FileStream fs
                ? FiveXNotes.ReadWorkTrackerNote(
                    fs, File.GetLastWriteTime(fs.Name), _context.Logger)
                : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _context.Logger.LogInformation(
                "Couldn't copy the 5.x WorkTracker note: {Error}", ex.GetType().Name);
            return null;
        }
    }

    /// <summary>
    /// The display name: the file's name, or Untitled with its number.
    /// </summary>
    public string Title(NoteDocument doc) => doc.IsUntitled
        ? (doc.UntitledNumber > 1
            ? string.Format(S("UntitledNumbered"), doc.UntitledNumber)
            : S("Untitled"))
        : doc.FileName;

    private string S(string key) => _context.Strings.Get(key);

    /// <summary>
    /// Called on navigating away: nothing waits out the two seconds.
    /// </summary>
    public void Flush()
    {
        _autosaveTimer?.Dispose();
        _autosaveTimer = null;
        SaveSession();
    }

    /// <summary>
    /// Called when leaving: watchers let go, everything written down.
    /// </summary>
    public void Dispose()
    {
        Flush();
        foreach (FileSystemWatcher watcher in _watchers.Values)
            watcher.Dispose();
        _watchers.Clear();
    }

    /// <summary>
    /// A new note - a new tab, or, when asked to reuse an empty one, a tab
    /// already open and never edited is taken rather than opening another.
    /// </summary>
    public NoteDocument NewDocument(bool reuseEmpty = false)
    {
        if (reuseEmpty)
        {
            NoteDocument? empty = Documents.FirstOrDefault(d => d.IsPristine);
            if (empty is not null)
            {
                Activate(empty);
                return empty;
            }
        }

        NoteDocument doc = NewUntitled();
        Add(doc);
        ScheduleAutosave();
        return doc;
    }

    /// <summary>
    /// A new untitled note, with the lowest number not already taken.
    /// </summary>
    private NoteDocument NewUntitled(NoteDocument? except = null)
    {
        // The lowest free number is reused: with Untitled 1 and 3 open, the next is 2.
        HashSet<int> taken = Documents
            .Where(d => d.IsUntitled && d != except)
            .Select(d => d.UntitledNumber)
            .ToHashSet();
        int n = 1;
        while (taken.Contains(n)) n++;
        return new NoteDocument
        {
            UntitledNumber = n,
            LineEnding = Options.DefaultLineEnding
        };
    }

    /// <summary>
    /// A file opened while the tab on screen was never edited takes that
    /// tab's place rather than a tab of its own.
    /// </summary>
    private void AddReplacingPristine(NoteDocument doc)
    {
        // Only a pristine tab that is in front is replaced; one further back stays.
        NoteDocument? pristine = Active is { IsPristine: true } a ? a : null;
        int? index = pristine is null ? null : Documents.IndexOf(pristine);
        Add(doc, index: index);
        // Removed afterwards, because it never showed anything.
        if (pristine is not null) Remove(pristine);
    }

    private void Add(NoteDocument doc, bool activate = true, int? index = null)
    {
        // A negative index, or one past the end, appends instead; Count itself is allowed and also
        // appends.
        if (index is >= 0 and var i && i <= Documents.Count)
            Documents.Insert(i, doc);
        else
            Documents.Add(doc);
        Watch(doc);
        DocumentAdded?.Invoke(this, doc);
        if (activate) Activate(doc);
    }

    public void Activate(NoteDocument doc)
    {
        if (!Documents.Contains(doc)) return;
        Active = doc;
        ActiveChanged?.Invoke(this, doc);
        CheckDisk(doc);
    }

    /// <summary>
    /// A tab dragged to where it was dropped.
    /// </summary>
    public void Move(NoteDocument doc, int newIndex)
    {
        if (!Documents.Remove(doc)) return;
        Documents.Insert(Math.Clamp(newIndex, 0, Documents.Count), doc);
        ScheduleAutosave();
    }

    /// <summary>
    /// Called for each edit, from the editor's own text change.
    /// </summary>
    public void Edited(NoteDocument doc, string text)
    {
        doc.Text = text;
        doc.LastEdited = DateTimeOffset.Now;
        if (!doc.IsDirty)
        {
            doc.IsDirty = true;
            DocumentChanged?.Invoke(this, doc);
        }
        ScheduleAutosave();
    }

    /// <summary>
    /// Where the caret is now, for the session only.
    /// </summary>
    public void CaretMoved(NoteDocument doc, int caret) => doc.Caret = caret;

    /// <summary>
    /// Text put into a tab by the program rather than typed. The view is
    /// told so it can replace what it shows.
    /// </summary>
    public void ReplaceText(NoteDocument doc, string text)
    {
        Edited(doc, text);
        TextReplaced?.Invoke(this, doc);
    }

    public async Task OpenWithPickerAsync()
    {
        string? path = await _context.Files.PickOpenFileAsync(
        [
            new FileTypeChoice(S("FileTypeText"), [".txt"]),
            new FileTypeChoice(S("FileTypeAll"), ["*"])
        ]);
        if (path is not null)
            await OpenAsync(path);
    }

    /// <summary>
    /// Null when the file can't be opened - the user is told, and nothing
    /// half-loaded is left behind.
    /// </summary>
    public async Task<NoteDocument?> OpenAsync(string path)
    {
        path = Path.GetFullPath(path);

        // Already open, whoever asked: opening a note twice shows the one
        // being edited.
        NoteDocument? open = Documents.FirstOrDefault(
            d => string.Equals(d.FilePath, path, StringComparison.OrdinalIgnoreCase));
        if (open is not null)
        {
            Activate(open);
            return open;
        }

        DecodedText decoded;
        FileStamp stamp;
        try
        {
            // A path with no file skips the size check and fails on the read, ending in the same
            // error path.
            if (new FileInfo(path) is { Exists: true } info && info.Length > MaxFileBytes)
                throw new FileTooLargeException();
            byte[] bytes = await File.ReadAllBytesAsync(path);
            // The stamp is taken after the read, so a change made between the two would not be
            // seen later.
            stamp = FileStamp.Of(path)!;
            decoded = TextFileCodec.Decode(bytes, AnsiCodePage, Options.DefaultLineEnding);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _context.Logger.LogWarning(ex, "Notes couldn't open {File}", path);
            await _context.Feedback.ShowErrorAsync(
                string.Format(S("OpenErrorTitle"), Path.GetFileName(path)),
                ErrorMessage(ex), ex.Message);
            return null;
        }

        NoteDocument doc = new()
        {
            FilePath = path,
            Text = decoded.Text,
            Encoding = decoded.Encoding,
            LineEnding = decoded.LineEnding,
            DiskStamp = stamp,
            LastEdited = DateTimeOffset.Now
        };
        AddReplacingPristine(doc);
        AddRecent(path);
        ScheduleAutosave();
        return doc;
    }

    public Task<bool> SaveAsync(NoteDocument doc) =>
        doc.IsUntitled ? SaveAsAsync(doc) : WriteAsync(doc, doc.FilePath!);

    /// <summary>
    /// The dialog opens on the note's own file type - an untitled note
    /// offers .txt, named after its first line.
    /// </summary>
    public async Task<bool> SaveAsAsync(NoteDocument doc)
    {
        string extension = Path.GetExtension(doc.FilePath) is { Length: > 1 } e ? e : ".txt";
        List<FileTypeChoice> types = new();
        if (!extension.Equals(".txt", StringComparison.OrdinalIgnoreCase))
            types.Add(new FileTypeChoice(
                string.Format(S("FileTypeOther"), extension.TrimStart('.').ToUpperInvariant()),
                [extension]));
        types.Add(new FileTypeChoice(S("FileTypeText"), [".txt"]));

        string? path = await _context.Files.PickSaveFileAsync(
            doc.IsUntitled ? SuggestedName(doc) : Path.GetFileNameWithoutExtension(doc.FilePath)!,
            types, doc.FilePath is null ? null : Path.GetDirectoryName(doc.FilePath));
        if (path is null) return false;

        bool saved = await WriteAsync(doc, path);
        if (saved) AddRecent(path);
        return saved;
    }

    /// <summary>
    /// Each changed tab is shown as it is saved; a save that doesn't happen
    /// stops the rest.
    /// </summary>
    public async Task SaveAllAsync()
    {
        // A copy of the list, since saving activates tabs and raises events that may change
        // Documents while iterating.
        foreach (NoteDocument doc in Documents.Where(d => d.IsDirty).ToList())
        {
            Activate(doc);
            if (!await SaveAsync(doc)) break;
        }
    }

    /// <summary>
    /// The file is written in the encoding it was read in; text the ANSI
    /// code page can't hold is offered UTF-8 instead.
    /// </summary>
    private async Task<bool> WriteAsync(NoteDocument doc, string path)
    {
        TextEncodingKind encoding = doc.Encoding;
        if (encoding == TextEncodingKind.Ansi
            && !TextFileCodec.FitsAnsi(doc.Text, AnsiCodePage))
        {
            int answer = await _context.Feedback.ChooseAsync(
            S("AnsiTitle"), string.Format(S("AnsiBody"), Path.GetFileName(path)),
            [
                new DialogChoice(S("AnsiSaveUtf8"), DialogChoiceKind.Primary),
                new DialogChoice(S("Cancel"), DialogChoiceKind.Cancel)
            ]);
            // Anything but the UTF-8 choice, including the dialog being dismissed, cancels the
            // save.
            if (answer != 0) return false;
            // The fallback only reaches the document after a successful write, below.
            encoding = TextEncodingKind.Utf8;
        }

        try
        {
            byte[] bytes = TextFileCodec.Encode(
                doc.Text, encoding, doc.LineEnding, AnsiCodePage);
            // Our own write is about to come back as a change notice.
            if (_watchers.GetValueOrDefault(doc.Id) is { } watcher)
                watcher.EnableRaisingEvents = false;
            await File.WriteAllBytesAsync(path, bytes);
            // The stamp is taken straight after the write, so the change notice that may still
            // arrive compares equal and CheckDisk does nothing.
            doc.DiskStamp = FileStamp.Of(path);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _context.Logger.LogWarning(ex, "Notes couldn't save {File}", path);
            await _context.Feedback.ShowErrorAsync(
                string.Format(S("SaveErrorTitle"), Path.GetFileName(path)),
                ErrorMessage(ex), ex.Message);
            Watch(doc);
            return false;
        }

        bool pathChanged = !string.Equals(doc.FilePath, path, StringComparison.OrdinalIgnoreCase);
        doc.FilePath = path;
        // Zero marks the tab as no longer untitled; its number becomes free for the next new note.
        doc.UntitledNumber = 0;
        doc.Encoding = encoding;
        doc.IsDirty = false;
        doc.ChangedOnDisk = false;
        // A save to another path leaves the old watcher pointed at the old file; dropping it first
        // lets Watch build one for the new path instead of re-enabling the stale one.
        if (pathChanged) Unwatch(doc);
        Watch(doc);
        DocumentChanged?.Invoke(this, doc);
        // The file now holds the text, so the draft is redundant; the session write scheduled next
        // would delete it anyway, this just doesn't wait.
        DeleteDraft(doc);
        ScheduleAutosave();
        return true;
    }

    /// <summary>
    /// The first line of text with the file-name-hostile characters
    /// stripped: an untitled note saved without renaming should land
    /// somewhere findable, named after what it says.
    /// </summary>
    private string SuggestedName(NoteDocument doc)
    {
        // Blank lines are skipped; with no text at all the name falls back to Untitled.
        string firstLine = doc.Text.Split('\r').FirstOrDefault(l => l.Trim().Length > 0) ?? "";
        string name = new string(firstLine.Trim()
            .Where(c => !Path.GetInvalidFileNameChars().Contains(c))
            .ToArray()).Trim();
        // Cut at 40 characters, then trimmed again so a cut inside spaces doesn't end in a space.
        if (name.Length > 40) name = name[..40].Trim();
        return name.Length > 0 ? name : S("Untitled");
    }

    /// <summary>
    /// False when the user cancels the close. An unmodified tab closes
    /// without asking.
    /// </summary>
    public async Task<bool> CloseAsync(NoteDocument doc)
    {
        if (doc.IsDirty &&
            // An empty untitled note closes without asking.
            !(doc.IsUntitled && doc.Text.Length == 0))
        {
            Activate(doc);
            int answer = await _context.Feedback.ChooseAsync(
                string.Format(S("SaveChangesTitle"), Title(doc)), null,
            [
                new DialogChoice(S("Save"), DialogChoiceKind.Primary),
                new DialogChoice(S("DontSave"), DialogChoiceKind.Cancel),
                new DialogChoice(S("Cancel"), DialogChoiceKind.Cancel)
            ]);
            // Save is answer 0; a save that is cancelled or fails keeps the tab open. -1 is taken
            // as the dialog dismissed, 2 the Cancel button.
            if (answer is 0 && !await SaveAsync(doc)) return false;
            if (answer is -1 or 2) return false;

            // Closed without saving: the text is gone from the tab, but it
            // stays recoverable from the archive.
            if (answer == 1) Keep(doc, KeptReason.Discarded);
        }

        int index = Documents.IndexOf(doc);
        Remove(doc);
        DeleteDraft(doc);

        // The editor is never left without a tab: closing the last one opens a fresh untitled
        // note.
        if (Documents.Count == 0)
            Add(NewUntitled(), activate: true);
        else if (ReferenceEquals(Active, doc) || Active is null)
            Activate(Documents[Math.Clamp(index, 0, Documents.Count - 1)]);

        ScheduleAutosave();
        return true;
    }

    private void Remove(NoteDocument doc)
    {
        Unwatch(doc);
        Documents.Remove(doc);
        if (ReferenceEquals(Active, doc)) Active = null;
        DocumentRemoved?.Invoke(this, doc);
    }

    /// <summary>
    /// Called when a tab takes the front and when its file changes: if the
    /// file on disk no longer matches what the tab read, say so. A clean
    /// tab reloads quietly; a dirty one is marked changed on disk.
    /// </summary>
    public void CheckDisk(NoteDocument doc)
    {
        string? path = doc.FilePath;
        // A tab no longer in the list can still get a queued watcher call; it is ignored.
        if (path is null || !Documents.Contains(doc)) return;

        FileStamp? now = FileStamp.Of(path);
        // A null stamp (file missing or unreadable) is not treated as a change, so a deleted file
        // leaves the tab as it is.
        if (now is null || now == doc.DiskStamp) return;

        if (doc.IsDirty)
        {
            // Already flagged: the flag is raised once, not on every notice while the tab stays
            // dirty.
            if (doc.ChangedOnDisk) return;
            doc.ChangedOnDisk = true;
            DocumentChanged?.Invoke(this, doc);
        }
        else Reload(doc);
    }

    /// <summary>
    /// Taken from the disk again, with the decision settled (a clean tab;
    /// or a dirty one the user said discard). An unsaved version the reload
    /// replaces is kept - changed on disk under a dirty tab is a kept note.
    /// </summary>
    public void Reload(NoteDocument doc)
    {
        string? path = doc.FilePath;
        if (path is null) return;

        try
        {
            DecodedText decoded = TextFileCodec.Decode(
                File.ReadAllBytes(path), AnsiCodePage, doc.LineEnding);
            // Only a dirty tab whose text really differs is archived; a reload that brings back
            // identical text keeps nothing.
            if (doc.IsDirty && doc.Text != decoded.Text)
                Keep(doc, KeptReason.Discarded);
            doc.Text = decoded.Text;
            doc.Encoding = decoded.Encoding;
            doc.LineEnding = decoded.LineEnding;
            doc.DiskStamp = FileStamp.Of(path);
            doc.IsDirty = false;
            doc.ChangedOnDisk = false;
            DeleteDraft(doc);
            TextReplaced?.Invoke(this, doc);
            DocumentChanged?.Invoke(this, doc);
            ScheduleAutosave();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _context.Logger.LogWarning(ex, "Notes couldn't reload {File}", path);
        }
    }

    /// <summary>
    /// "changed on disk" settled by keeping the tab's own text: the file's
    /// current state is taken as the one to land on and the next save
    /// overwrites.
    /// </summary>
    public void KeepMine(NoteDocument doc)
    {
        // Adopting the current stamp means the same on-disk version won't flag the tab again; a
        // later outside change will.
        doc.DiskStamp = doc.FilePath is { } p ? FileStamp.Of(p) : null;
        doc.ChangedOnDisk = false;
        DocumentChanged?.Invoke(this, doc);
        ScheduleAutosave();
    }

    private void Watch(NoteDocument doc)
    {
        // Untitled tabs and files in folders that are gone get no watcher; CheckDisk on activation
        // covers them.
        if (doc.FilePath is not { } path ||
            Path.GetDirectoryName(path) is not { } dir || !Directory.Exists(dir)) return;

        // A watcher already there was only paused for a write; it is turned back on rather than
        // duplicated.
        if (_watchers.TryGetValue(doc.Id, out FileSystemWatcher? existing))
        {
            existing.EnableRaisingEvents = true;
            return;
        }

        try
        {
            FileSystemWatcher watcher = new(dir, Path.GetFileName(path))
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite
            };
            // Watcher events arrive on a pool thread; CheckDisk touches the tab list and raises
            // view events, so it is queued onto the UI dispatcher.
            FileSystemEventHandler changed = (_, _) => _context.Dispatcher.TryEnqueue(() => CheckDisk(doc));
            watcher.Changed += changed;
            watcher.Created += changed;
            watcher.Renamed += (_, _) => _context.Dispatcher.TryEnqueue(() => CheckDisk(doc));
            watcher.EnableRaisingEvents = true;
            _watchers[doc.Id] = watcher;
        }
        catch (Exception ex) when (ex is IOException or ArgumentException or UnauthorizedAccessException)
        {
            // Not worth a popup: changes on disk are checked when the tab is
            // opened.
            _context.Logger.LogInformation(ex, "Can't watch {File}; changes on disk are checked when its tab is opened", path);
        }
    }

    private void Unwatch(NoteDocument doc)
    {
        if (!_watchers.Remove(doc.Id, out FileSystemWatcher? watcher)) return;
        watcher.EnableRaisingEvents = false;
        watcher.Dispose();
    }

    /// <summary>
    /// A note's text that's leaving the editor without having gone anywhere
    /// else - closed unsaved or reloaded over. Kept in the archive, so a
    /// close loses nothing that had something in it.
    /// </summary>
    private void Keep(NoteDocument doc, KeptReason reason)
    {
        // Empty text is never archived, so a blank closed tab leaves no kept note.
        if (doc.Text.Length == 0) return;
        Archive.Add(KeptTitle(doc.FilePath, doc.Text), doc.Text, doc.FilePath,
            doc.Encoding, doc.LineEnding, reason, pending: false);
        ArchiveChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// What a kept note is called: its file's name, or the start of what
    /// it says, truncated at 40 characters.
    /// </summary>
    private string KeptTitle(string? filePath, string text)
    {
        if (filePath is not null)
            return Path.GetFileName(filePath);
        // Text is split on CR only, so with CRLF the LF stays at the start of the next line and is
        // removed by Trim.
        string first = text.Split('\r').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
        return first.Length switch
        {
            0 => S("Untitled"),
            <= 40 => first,
            _ => first[..40].TrimEnd() + "…"
        };
    }

    /// <summary>
    /// A kept note brought back as an open tab. A kept file that still
    /// exists and isn't already open is reopened as its own tab; otherwise
    /// it comes back as an untitled tab holding the kept text, dirty and
    /// saveable. Returns the tab, or null where the text couldn't be read
    /// (the note is then dropped: nothing can be done with it).
    /// </summary>
    public NoteDocument? Recover(KeptNote note)
    {
        string? text = Archive.ReadText(note);
        if (text is null)
        {
            // An unreadable kept note is removed, so it isn't offered again.
            Archive.Remove(note);
            ArchiveChanged?.Invoke(this, EventArgs.Empty);
            return null;
        }

        NoteDocument? doc = null;
        string? path = note.FilePath;
        if (path is not null && File.Exists(path)
            && !Documents.Any(d => string.Equals(d.FilePath, path, StringComparison.OrdinalIgnoreCase)))
        {
            try
            {
                DecodedText decoded = TextFileCodec.Decode(
                    File.ReadAllBytes(path), AnsiCodePage, note.LineEnding);
                // The file's own text is what's saved there; where the kept
                // text differs, the tab comes back as unsaved.
                doc = new NoteDocument
                {
                    FilePath = path,
                    Text = text,
                    Encoding = decoded.Encoding,
                    LineEnding = decoded.LineEnding,
                    DiskStamp = FileStamp.Of(path),
                    IsDirty = text != decoded.Text
                };
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                _context.Logger.LogInformation(ex,
                    "Kept note's file unreadable; it comes back untitled");
            }
        }

        if (doc is null)
        {
            // The pristine tab that is about to be replaced is left out of the numbering, so the
            // recovered note can take its number, e.g. Untitled stays Untitled rather than
            // becoming Untitled 2.
            doc = NewUntitled(Active is { IsPristine: true } a ? a : null);
            doc.Text = text;
            doc.Encoding = note.Encoding;
            doc.LineEnding = note.LineEnding;
            doc.IsDirty = true;
        }

        doc.LastEdited = DateTimeOffset.Now;
        AddReplacingPristine(doc);
        // Removed from the archive only once the tab is in the list, so the text is held in one
        // place or the other throughout.
        Archive.Remove(note);
        ArchiveChanged?.Invoke(this, EventArgs.Empty);
        ScheduleAutosave();
        return doc;
    }

    /// <summary>
    /// 5.x's note pulled in as an untitled tab. The offer is spent whoever
    /// asks. Returns the tab, or null where there was no note.
    /// </summary>
    public NoteDocument? ImportFiveXNote()
    {
        // Marked offered before reading, so a 5.x note that can't be read isn't offered again on
        // the next start.
        if (!Archive.FiveXOffered)
            Archive.FiveXOffered = true;
        OfferFiveX = false;

        // Null, from no note or an unreadable one, ends the offer and only refreshes the views.
        if (ReadFiveXNote() is not var (text, _))
        {
            FiveXNoteAvailable = false;
            ArchiveChanged?.Invoke(this, EventArgs.Empty);
            return null;
        }

        NoteDocument? pristine = Active is { IsPristine: true } a ? a : null;
        NoteDocument doc = NewUntitled(pristine);
        doc.Text = text;
        doc.IsDirty = true;
        doc.LastEdited = DateTimeOffset.Now;
        AddReplacingPristine(doc);
        ScheduleAutosave();
        return doc;
    }

    /// <summary>
    /// The offer's Recover: every note awaiting an answer comes forward as
    /// a tab, and 5.x's note too where it was offered.
    /// </summary>
    public void BringBackOffer()
    {
        // Read before the loop, since DismissOffer at the end clears OfferFiveX.
        bool fiveX = OfferFiveX;
        // Each recovered note is placed by AddReplacingPristine and activated; going in reverse
        // leaves the first pending note as the last one handled, and so in front.
        foreach (KeptNote note in PendingKept.Reverse().ToList())
            Recover(note);
        if (fiveX)
            ImportFiveXNote();
        DismissOffer();
    }

    /// <summary>
    /// The offer's Discard: everything awaiting an answer goes, a declined
    /// 5.x note remembered for good (the archive keeps it) - nothing
    /// reappears.
    /// </summary>
    public void DismissOffer()
    {
        // Called after BringBackOffer's recoveries too; by then those notes are already removed,
        // so this clears only what is left.
        Archive.ClearPending();
        if (OfferFiveX)
        {
            OfferFiveX = false;
            Archive.FiveXOffered = true;
        }
        ArchiveChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Clear all kept notes, asked before doing it: they can't be got back
    /// once cleared.
    /// </summary>
    public async Task ClearKeptAsync()
    {
        int n = Archive.Notes.Count;
        if (n == 0) return;
        string body = n == 1 ? S("ClearKeptBodyOne") : string.Format(S("ClearKeptBody"), n);
        if (!await _context.Feedback.ConfirmAsync(S("ClearKeptTitle"), body, S("ClearKeptConfirm"), destructive: true))
            return;
        Archive.Clear();
        ArchiveChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The zoom lives here because the session writes it out.
    /// </summary>
    public void SetZoom(int percent)
    {
        // Kept within 10-500 percent; a value that clamps to the current zoom raises no event and
        // writes no session.
        int clamped = Math.Clamp(percent, 10, 500);
        if (clamped == Zoom) return;
        Zoom = clamped;
        ZoomChanged?.Invoke(this, EventArgs.Empty);
        ScheduleAutosave();
    }

    public void RequestFind()
    {
        FindPending = true;
        FindRequested?.Invoke(this, EventArgs.Empty);
    }

    private void AddRecent(string path)
    {
        // Re-opening a path moves it to the top rather than listing it twice; comparison ignores
        // case as Windows paths do.
        _recent.Paths.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        _recent.Paths.Insert(0, path);
        // Capped at MaxRecent: with 10 kept, an 11th open drops the oldest.
        if (_recent.Paths.Count > MaxRecent)
            _recent.Paths.RemoveRange(MaxRecent, _recent.Paths.Count - MaxRecent);
        _context.Storage.SaveSettings(_recent);
        RecentChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Text typed is written down after the text has sat still - not on top
    /// of it.
    /// </summary>
    private void ScheduleAutosave()
    {
        // Each call restarts the two seconds, so steady typing postpones the write until a pause.
        _autosaveTimer?.Dispose();
        _autosaveTimer = _context.Dispatcher.StartTimer(AutosaveDelay, () =>
        {
            // The timer is one-shot in effect: it disposes itself before writing so later edits
            // start a new one.
            _autosaveTimer?.Dispose();
            _autosaveTimer = null;
            SaveSession();
        });
    }

    // ---- Session: drafts and state ----

    /// <summary>
    /// Untitled and unsaved text goes to a draft file per tab; the session
    /// file carries everything else. A saved, clean tab needs no draft, and
    /// drafts of tabs that are gone are deleted.
    /// </summary>
    private void SaveSession()
    {
        try
        {
            Directory.CreateDirectory(DraftsFolder);
            SessionState state = new()
            {
                ActiveId = Active?.Id,
                Zoom = Zoom,
                Documents = Documents.Select(d => new SessionDocument
                {
                    Id = d.Id,
                    FilePath = d.FilePath,
                    UntitledNumber = d.UntitledNumber,
                    Encoding = d.Encoding,
                    LineEnding = d.LineEnding,
                    IsDirty = d.IsDirty,
                    LastEdited = d.LastEdited,
                    Caret = d.Caret,
                    StampUtc = d.DiskStamp?.LastWriteUtc,
                    StampLength = d.DiskStamp?.Length
                }).ToList()
            };

            foreach (NoteDocument doc in Documents)
            {
                string draft = DraftFile(doc);
                // Untitled tabs always get a draft, even clean, since the draft is their only
                // copy; a clean saved tab loses its draft.
                if (doc.IsUntitled || doc.IsDirty)
                    WriteAtomic(draft, doc.Text);
                else if (File.Exists(draft))
                    File.Delete(draft);
            }

            // Drafts are written before the session file, so a session never names a draft that
            // doesn't yet exist.
            WriteAtomic(SessionFile, JsonSerializer.Serialize(state, Json));

            // Drafts of tabs that are gone, from a previous run or this one.
            foreach (string file in Directory.EnumerateFiles(DraftsFolder, "*.txt"))
            {
                // Files whose names aren't a Guid, or whose Guid matches no open tab, are removed;
                // the .tmp leftovers of WriteAtomic don't match "*.txt" only when named without
                // the .txt stem.
                if (!Guid.TryParse(Path.GetFileNameWithoutExtension(file), out Guid id) ||
                    Documents.All(d => d.Id != id))
                    File.Delete(file);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _context.Logger.LogError(ex, "Notes couldn't save its session");
        }
    }

    private SessionState? ReadSession()
    {
        try
        {
            return File.Exists(SessionFile)
                ? JsonSerializer.Deserialize<SessionState>(File.ReadAllText(SessionFile))
                : null;
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            _context.Logger.LogWarning(ex, "Notes session unreadable; starting fresh");
            return null;
        }
    }

    /// <summary>
    /// The previous session's work kept before a fresh start: its unsaved
    /// notes go to the archive, pending an answer. A saved file needs
    /// nothing kept: the text is already on disk. When a note can't be
    /// kept, false is returned and the drafts stay - nothing is deleted
    /// unless it was kept.
    /// </summary>
    private bool KeepSession()
    {
        SessionState? state = ReadSession();
        // No session, or one without documents, means nothing to keep; true lets the fresh start
        // go ahead.
        if (state?.Documents is null) return true;

        int kept = 0;
        foreach (SessionDocument rec in
            state.Documents.Where(s => s.FilePath is null || s.IsDirty))
        {
            string draft = Path.Combine(DraftsFolder, rec.Id.ToString("N") + ".txt");
            string text;
            try
            {
                // A missing draft has nothing to keep and is skipped rather than failing the whole
                // keep.
                if (!File.Exists(draft)) continue;
                text = File.ReadAllText(draft);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                _context.Logger.LogWarning(ex,
                    "Notes couldn't read a draft to keep it; continuing the session instead");
                // Any read failure stops the keep, so the caller keeps the session and its drafts
                // rather than deleting unkept text.
                return false;
            }
            if (text.Length == 0) continue;
            // A null from Archive.Add is taken as the note not kept, which stops deletion in the
            // same way.
            if (Archive.Add(KeptTitle(rec.FilePath, text), text, rec.FilePath,
                rec.Encoding, rec.LineEnding, KeptReason.Session, pending: true) is null)
                return false;
            kept++;
        }

        if (kept > 0)
            _context.Logger.LogInformation(
                "Notes started fresh and kept {Count} unsaved note(s)", kept);
        return true;
    }

    private void RestoreSession()
    {
        SessionState? state = ReadSession();
        if (state?.Documents is null) return;

        // Zero or negative, as in a session from before zoom was written, reads as 100; anything
        // else is clamped to 10-500.
        Zoom = Math.Clamp(state.Zoom <= 0 ? 100 : state.Zoom, 10, 500);

        foreach (SessionDocument rec in state.Documents)
        {
            NoteDocument doc = new()
            {
                Id = rec.Id,
                FilePath = rec.FilePath,
                UntitledNumber = rec.UntitledNumber,
                Encoding = rec.Encoding,
                LineEnding = rec.LineEnding,
                IsDirty = rec.IsDirty,
                LastEdited = rec.LastEdited,
                Caret = rec.Caret,
                DiskStamp = rec.StampUtc is { } t && rec.StampLength is { } l
                    ? new FileStamp(t, l) : null
            };

            string draft = DraftFile(doc);
            try
            {
                if (doc.IsUntitled || doc.IsDirty)
                {
                    // A dirty or untitled tab with no draft comes back empty rather than being
                    // dropped.
                    doc.Text = File.Exists(draft) ? File.ReadAllText(draft) : "";
                }
                else if (doc.FilePath is { } path && File.Exists(path))
                {
                    // A clean tab is read from its file again, with the
                    // line ending it had last time as the default.
                    DecodedText decoded = TextFileCodec.Decode(
                        File.ReadAllBytes(path), AnsiCodePage, doc.LineEnding);
                    doc.Text = decoded.Text;
                    doc.Encoding = decoded.Encoding;
                    doc.LineEnding = decoded.LineEnding;
                    doc.DiskStamp = FileStamp.Of(path);
                }
                else
                {
                    // File since moved or deleted; a clean tab has nothing
                    // else to show.
                    continue;
                }
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                _context.Logger.LogWarning(ex, "Notes couldn't restore {File}", doc.FilePath ?? draft);
                continue;
            }

            Documents.Add(doc);
            Watch(doc);

            // Changed while the program wasn't open: a dirty tab is marked
            // changed on disk.
            if (doc.IsDirty && doc.FilePath is { } f && FileStamp.Of(f) is { } now && now != doc.DiskStamp)
                doc.ChangedOnDisk = true;
        }

        // The saved active tab may have been skipped above; the first remaining tab, or none,
        // takes the front.
        Active = Documents.FirstOrDefault(d => d.Id == state.ActiveId) ?? Documents.FirstOrDefault();
    }

    /// <summary>
    /// The session didn't restore: empty state, and every draft too, so a
    /// second attempt isn't pointed at drafts of text that's elsewhere now.
    /// </summary>
    private void ClearSession()
    {
        try
        {
            // The whole session folder goes, drafts included; a failure is only logged.
            if (Directory.Exists(SessionFolder))
                Directory.Delete(SessionFolder, recursive: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _context.Logger.LogWarning(ex, "Notes couldn't clear its session");
        }
    }

    private string DraftFile(NoteDocument doc) =>
        Path.Combine(DraftsFolder, doc.Id.ToString("N") + ".txt");

    private void DeleteDraft(NoteDocument doc)
    {
        try { File.Delete(DraftFile(doc)); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }

    private static void WriteAtomic(string path, string text)
    {
        // Written beside the target then moved over it, so a failed write leaves the previous file
        // whole instead of half-written.
        File.WriteAllText(path + ".tmp", text);
        File.Move(path + ".tmp", path, overwrite: true);
    }

    private string ErrorMessage(Exception ex) => ex switch
    {
        FileTooLargeException => S("ErrorTooLarge"),
        UnauthorizedAccessException => S("ErrorNoPermission"),
        FileNotFoundException or DirectoryNotFoundException => S("ErrorNotFound"),
        IOException io when (io.HResult & 0xFFFF) is 32 or 33 => S("ErrorInUse"),
        IOException io when (io.HResult & 0xFFFF) is 39 or 112 => S("ErrorDiskFull"),
        _ => S("ErrorGeneric")
    };

    /// <summary>
    /// A file over the size cap: an IOException, so it takes the same open
    /// path to the message as any other read failure.
    /// </summary>
    private sealed class FileTooLargeException : IOException
    {
    }
}

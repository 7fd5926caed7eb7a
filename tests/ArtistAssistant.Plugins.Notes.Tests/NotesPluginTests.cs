/*
 * Runs the Notes plugin as the host would, against a FakeHost over a temporary folder made per
 * test instance. StartAsync activates, or reactivates, the plugin, and tests drive the
 * NotesController or the registered commands. They then check the host's records and the bytes on
 * disk. A restart deactivates the old instance and builds a fresh FakeHost over the same data
 * folder, so anything written there, such as settings, the session and the recent list, carries
 * over while the host's lists start empty. DisposeAsync deactivates and deletes the folder.
 */
using System.Text;
using ArtistAssistant.Plugins.Notes.Model;
using ArtistAssistant.Plugins.Notes.Text;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.Plugins.Notes.Tests;

/// <summary>The plugin as the host runs it: activated on a fake host over a temporary data folder, driven through its
/// commands and its controller on files made here. The page and widget are WinUI controls and aren't built here.</summary>
public sealed class NotesPluginTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own folder.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("notes-tests-").FullName;
    private FakeHost _host = null!;
    private NotesPlugin _plugin = null!;

    /// <summary>
    /// Code page 1252 only exists on .NET once this provider is registered. The static constructor
    /// does that once, before any test here.
    /// </summary>
    static NotesPluginTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    private NotesController C => _plugin.Controller!;

    private async Task<NotesController> StartAsync(Action<FakeHost>? setup = null, string? legacy = null)
    {
        // The old instance is deactivated first so its registrations and timer end before the new
        // one starts.
        if (_plugin is not null) await _plugin.DeactivateAsync();
        _host = new FakeHost(Path.Combine(_root, "data"), legacy);
        // Setup runs before activation, so settings placed here win over the plugin's defaults.
        setup?.Invoke(_host);
        _plugin = new NotesPlugin();
        await _plugin.ActivateAsync(_host.Context, CancellationToken.None);
        return C;
    }

    private string WriteFile(string name, byte[] bytes)
    {
        string path = Path.Combine(_root, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// Adds the byte order mark for the BOM encodings. Plain Utf8 has none, and Ansi uses code page
    /// 1252.
    /// </summary>
    private static byte[] Encode(TextEncodingKind kind, string text) => kind switch
    {
        TextEncodingKind.Utf8Bom => [0xEF, 0xBB, 0xBF, .. Encoding.UTF8.GetBytes(text)],
        TextEncodingKind.Utf16LE => [0xFF, 0xFE, .. Encoding.Unicode.GetBytes(text)],
        TextEncodingKind.Utf16BE => [0xFE, 0xFF, .. Encoding.BigEndianUnicode.GetBytes(text)],
        TextEncodingKind.Ansi => Encoding.GetEncoding(1252).GetBytes(text),
        _ => Encoding.UTF8.GetBytes(text)
    };

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync()
    {
        if (_plugin is not null) await _plugin.DeactivateAsync();
        Directory.Delete(_root, recursive: true);
    }

    [Fact]
    public async Task Activation_registers_settings_page_widget_and_commands_and_opens_an_untitled_tab()
    {
        NotesController c = await StartAsync();

        // Keys appear in the order the plugin registered them.
        Assert.Equal(["font", "fontSize", "wordWrap", "spellCheck", "statusBar", "startup", "lineEndings"], _host.Settings.Keys);
        PageRegistration page = Assert.Single(_host.Registered.OfType<PageRegistration>());
        Assert.Equal(("main", "Notes", true), (page.Key, page.Title, page.IsHome));
        Assert.Equal("recent", Assert.Single(_host.Registered.OfType<WidgetRegistration>()).Key);
        Assert.Equal(["new", "open", "find"], _host.Commands.Select(x => x.Id));
        Assert.Equal("Untitled", c.Title(Assert.Single(c.Documents)));

        await _plugin.DeactivateAsync();
        // Deactivation disposed every registration, so the list is empty.
        Assert.Empty(_host.Registered);
    }

    [Fact]
    public void The_manifest_passes_the_hosts_checks_and_names_this_plugin()
    {
        PluginManifest manifest = ManifestReader.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "manifest.json")));
        Assert.True(SdkCompatibility.IsCompatible(manifest.SdkVersion, "1.8"));
        Assert.Equal(($"lib/{typeof(NotesPlugin).Assembly.GetName().Name}.dll", typeof(NotesPlugin).FullName),
            (manifest.Entry.Assembly, manifest.Entry.Type));
        Assert.Equal(["homeWidget", "files.userPicked", "legacyData"], manifest.Permissions);
    }

    [Fact]
    public async Task New_note_command_adds_the_lowest_free_untitled_number_and_shows_the_page()
    {
        NotesController c = await StartAsync();

        await _host.Command("new").Execute();
        Assert.Equal(["Untitled", "Untitled 2"], c.Documents.Select(c.Title));
        Assert.Equal("main", Assert.Single(_host.Navigations));
        // reuseEmpty hands back the existing untouched untitled tab instead of adding one.
        Assert.Same(c.Documents[0], c.NewDocument(reuseEmpty: true));

        await c.CloseAsync(c.Documents[0]);
        // Closing "Untitled" frees number 1, and the lowest free number is reused.
        Assert.Equal("Untitled", c.Title(c.NewDocument()));
    }

    [Theory]
    [InlineData(TextEncodingKind.Utf8, LineEnding.CrLf)]
    [InlineData(TextEncodingKind.Utf8Bom, LineEnding.Lf)]
    [InlineData(TextEncodingKind.Utf16LE, LineEnding.CrLf)]
    [InlineData(TextEncodingKind.Utf16BE, LineEnding.Lf)]
    [InlineData(TextEncodingKind.Ansi, LineEnding.CrLf)]
    public async Task An_opened_file_is_decoded_and_saved_back_in_its_encoding_and_line_ending(TextEncodingKind kind, LineEnding ending)
    {
        NotesController c = await StartAsync();
        string nl = ending == LineEnding.Lf ? "\n" : "\r\n";
        string path = WriteFile("note.txt", Encode(kind, $"Café{nl}two"));

        NoteDocument doc = (await c.OpenAsync(path))!;
        // Whatever the file's ending, the text in memory breaks lines with a lone CR.
        Assert.Equal((kind, ending, "Café\rtwo"), (doc.Encoding, doc.LineEnding, doc.Text));
        Assert.Same(doc, Assert.Single(c.Documents));

        c.Edited(doc, doc.Text + "\rthree");
        Assert.True(await c.SaveAsync(doc));
        // On save the CRs become the file's own ending again, and the original encoding and BOM
        // are kept.
        Assert.Equal(Encode(kind, $"Café{nl}two{nl}three"), File.ReadAllBytes(path));
        Assert.False(doc.IsDirty);
    }

    [Fact]
    public async Task Save_as_keeps_a_files_encoding_and_names_an_untitled_note_after_its_first_line()
    {
        NotesController c = await StartAsync();
        byte[] utf16 = Encode(TextEncodingKind.Utf16LE, "a\nb");
        NoteDocument file = (await c.OpenAsync(WriteFile("a.txt", utf16)))!;
        string copy = Path.Combine(_root, "copy.txt");
        _host.Picks.Enqueue(copy);
        Assert.True(await c.SaveAsAsync(file));
        Assert.Equal(utf16, File.ReadAllBytes(copy));
        Assert.Equal(copy, file.FilePath);

        NoteDocument note = c.NewDocument();
        c.Edited(note, "\r  Plans/ideas \rmilk");
        string named = Path.Combine(_root, "plans.txt");
        _host.Picks.Enqueue(named);
        Assert.True(await c.SaveAsAsync(note));
        // A file's suggestion is its name without extension. An untitled note's comes from its
        // first non-blank line, trimmed and with "/" removed: "  Plans/ideas " gives "Plansideas".
        Assert.Equal(["a", "Plansideas"], _host.SuggestedNames);
        // A new note is written as UTF-8 without a BOM, with CRLF breaks.
        Assert.Equal(Encoding.UTF8.GetBytes("\r\n  Plans/ideas \r\nmilk"), File.ReadAllBytes(named));
        Assert.Equal((false, 0, false), (note.IsUntitled, note.UntitledNumber, note.IsDirty));
        // The most recently saved file comes first.
        Assert.Equal([named, copy], c.RecentFiles.Take(2));
    }

    [Fact]
    public async Task Ansi_text_the_code_page_cannot_hold_is_saved_as_utf8_only_when_the_user_agrees()
    {
        NotesController c = await StartAsync();
        // 0x63 0xE9 is "cé" in code page 1252 and not valid UTF-8, so the file opens as Ansi.
        string path = WriteFile("old.txt", [0x63, 0xE9]);
        NoteDocument doc = (await c.OpenAsync(path))!;
        c.Edited(doc, "日本");

        // Answer 1 declines the UTF-8 prompt: the save fails and the note stays Ansi and dirty.
        // Answer 0 accepts and converts it.
        _host.Choices.Enqueue(1);
        Assert.False(await c.SaveAsync(doc));
        Assert.Equal((TextEncodingKind.Ansi, true), (doc.Encoding, doc.IsDirty));
        _host.Choices.Enqueue(0);
        Assert.True(await c.SaveAsync(doc));
        Assert.Equal((TextEncodingKind.Utf8, "日本"), (doc.Encoding, File.ReadAllText(path)));
    }

    [Fact]
    public async Task Autosave_writes_the_session_which_restores_tabs_drafts_active_tab_and_zoom()
    {
        NotesController c = await StartAsync();
        string sessionFile = Path.Combine(_root, "data", "session", "session.json");
        NoteDocument file = (await c.OpenAsync(WriteFile("a.txt", "saved"u8.ToArray())))!;
        NoteDocument draft = c.NewDocument();
        c.Edited(draft, "unsaved");
        c.Edited(file, "saved, then edited");
        c.SetZoom(150);
        c.Activate(draft);
        // Nothing is written until the autosave timer fires.
        Assert.False(File.Exists(sessionFile));

        _host.Timer!();
        Assert.True(File.Exists(sessionFile));
        // Both tabs are dirty, so both get a draft file.
        Assert.Equal(2, Directory.GetFiles(Path.Combine(_root, "data", "session", "drafts")).Length);

        // Reactivating over the same data folder restores the session.
        c = await StartAsync();
        Assert.Equal([("a.txt", "saved, then edited", true), ("Untitled", "unsaved", true)],
            c.Documents.Select(d => (c.Title(d), d.Text, d.IsDirty)));
        Assert.Equal((draft.Id, 150), (c.Active!.Id, c.Zoom));
    }

    [Fact]
    public async Task A_note_closed_unsaved_is_kept_and_recovered_as_a_tab()
    {
        NotesController c = await StartAsync();
        NoteDocument doc = c.Active!;
        c.Edited(doc, "first line\rmore");

        // Answer 2 cancels the close. Answer 1 closes without saving, and the note is kept in the
        // archive, titled by its first line and not pending.
        _host.Choices.Enqueue(2);
        Assert.False(await c.CloseAsync(doc));
        _host.Choices.Enqueue(1);
        Assert.True(await c.CloseAsync(doc));
        KeptNote kept = Assert.Single(c.Archive.Notes);
        Assert.Equal(("first line", KeptReason.Discarded, false), (kept.Title, kept.Reason, kept.Pending));
        Assert.False(c.HasOffer);

        NoteDocument back = c.Recover(kept)!;
        Assert.Equal(("first line\rmore", true), (back.Text, back.IsDirty));
        Assert.Same(back, Assert.Single(c.Documents));
        Assert.Empty(c.Archive.Notes);
    }

    [Fact]
    public async Task A_fresh_start_keeps_the_last_sessions_unsaved_notes_and_offers_them_back()
    {
        NotesController c = await StartAsync();
        c.Edited(c.Active!, "left over");

        // A fresh start moves the previous session's unsaved notes into pending kept notes and
        // removes the session folder.
        c = await StartAsync(h => h.Settings["startup"] = "fresh");
        Assert.Equal(KeptReason.Session, Assert.Single(c.PendingKept).Reason);
        Assert.True(c.HasOffer);
        Assert.True(Assert.Single(c.Documents).IsPristine);
        Assert.False(Directory.Exists(Path.Combine(_root, "data", "session")));

        // The offered notes come back as tabs and the offer ends.
        c.BringBackOffer();
        Assert.Equal("left over", Assert.Single(c.Documents).Text);
        Assert.False(c.HasOffer);
    }

    [Fact]
    public async Task Recent_list_keeps_ten_newest_first_and_the_top_five_become_commands()
    {
        NotesController c = await StartAsync();
        // Eleven files are opened in order, and the list is capped at ten, so n0 drops off.
        List<string> paths = [.. Enumerable.Range(0, 11).Select(i => WriteFile($"n{i}.txt", "x"u8.ToArray()))];
        foreach (string path in paths) await c.OpenAsync(path);

        Assert.Equal(paths.Skip(1).Reverse(), c.RecentFiles);
        string[] RecentTitles() => [.. _host.Commands.Where(x => x.Id.StartsWith("recent-")).Select(x => x.Title)];
        Assert.Equal(["Open n10.txt", "Open n9.txt", "Open n8.txt", "Open n7.txt", "Open n6.txt"], RecentTitles());

        c = await StartAsync();
        Assert.Equal(paths.Skip(1).Reverse(), c.RecentFiles);
        // Reopening n1 moves it to the top of the list.
        await c.CloseAsync(c.Documents.Single(d => d.FilePath == paths[1]));
        await c.OpenAsync(paths[1]);
        Assert.Equal(["Open n1.txt", "Open n10.txt", "Open n9.txt", "Open n8.txt", "Open n7.txt"], RecentTitles());

        // The id suffix indexes the recent list, so after n1 moved up, "recent-1" is n10.
        await _host.Command("recent-1").Execute();
        Assert.Equal(paths[10], c.Active!.FilePath);
        Assert.Equal("main", _host.Navigations.Last());
    }

    [Fact]
    public async Task Zoom_is_kept_within_10_and_500_percent_and_signals_only_a_change()
    {
        NotesController c = await StartAsync();
        int changes = 0;
        c.ZoomChanged += (_, _) => changes++;

        // 600 clamps to 500. 900 clamps to the same 500 and raises no event, and 5 clamps to 10,
        // giving two changes.
        c.SetZoom(600);
        c.SetZoom(900);
        Assert.Equal(500, c.Zoom);
        c.SetZoom(5);
        Assert.Equal((10, 2), (c.Zoom, changes));
    }

    [Fact]
    public async Task The_5x_WorkTracker_note_is_offered_once_and_imported_as_an_unsaved_tab()
    {
        // The legacy root is the parent of the WorkTracker folder.
        string legacy = Directory.CreateDirectory(Path.Combine(_root, "legacy", "WorkTracker")).Parent!.FullName;
        File.WriteAllText(Path.Combine(legacy, "WorkTracker", "tracker_data.json"), """{ "Notes": "from five" }""");
        NotesController c = await StartAsync(legacy: legacy);
        Assert.True(c.FiveXNoteAvailable && c.OfferFiveX && c.HasOffer);

        NoteDocument doc = c.ImportFiveXNote()!;
        Assert.Equal(("from five", true, "Untitled"), (doc.Text, doc.IsDirty, c.Title(doc)));
        Assert.Same(doc, Assert.Single(c.Documents));

        // The offer is not repeated after an import, though the note is still found.
        c = await StartAsync(legacy: legacy);
        Assert.True(c.FiveXNoteAvailable);
        Assert.False(c.OfferFiveX);
    }

    [Theory]
    [InlineData("""{ "Notes": "" }""")]
    [InlineData("not json")]
    public async Task WorkTracker_data_without_a_note_offers_nothing(string json)
    {
        string legacy = Directory.CreateDirectory(Path.Combine(_root, "legacy", "WorkTracker")).Parent!.FullName;
        File.WriteAllText(Path.Combine(legacy, "WorkTracker", "tracker_data.json"), json);
        NotesController c = await StartAsync(legacy: legacy);
        Assert.False(c.FiveXNoteAvailable || c.HasOffer);
    }

    [Fact]
    public async Task A_file_over_50_MB_is_refused_with_a_message()
    {
        NotesController c = await StartAsync();
        string big = Path.Combine(_root, "big.txt");
        // Setting the length makes a file one byte over 50 MiB without writing its content.
        using (FileStream fs = File.Create(big)) fs.SetLength(50L * 1024 * 1024 + 1);

        Assert.Null(await c.OpenAsync(big));
        Assert.Equal("The file is too large to open in Notes.", Assert.Single(_host.Errors));
        // Only the startup tab remains, and the refused file is not added to the recent list.
        Assert.True(Assert.Single(c.Documents).IsPristine);
        Assert.Empty(c.RecentFiles);
    }
}

/*
 * Keeps a newest-first list of notification records, capped at MaxItems, in memory and mirrored to
 * a JSON file. The constructor loads the file once, ordering records by time and keeping the
 * newest 200; if the file can't be read or parsed, it is renamed aside and the list starts empty.
 * Each method that changes the list ends in Commit, which saves the whole list and then raises
 * Changed. Remove and Clear hand back what they took out, so Restore and RestoreAll can put it
 * back as an undo.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace ArtistAssistant.Core.Notifications;

public sealed class NotificationStore
{
    public const int MaxItems = 200;
    private readonly string _file;
    private readonly ILogger _logger;
    private readonly List<NotificationRecord> _items = new();
    public IReadOnlyList<NotificationRecord> Items => _items;
    public int UnreadCount => _items.Count(n => !n.Read);

    public event EventHandler? Changed;

    public NotificationStore(string file, ILogger<NotificationStore>? logger = null)
    {
        _file = file;
        _logger = logger ?? NullLogger<NotificationStore>.Instance;
        Load();
    }

    public void Add(NotificationRecord record)
    {
        _items.Insert(0, record);
        // New items go in at the front, so trimming drops the oldest from the tail; with 201
        // items, RemoveRange(200, 1) discards the last one.
        if (_items.Count > MaxItems) _items.RemoveRange(MaxItems, _items.Count - MaxItems);
        Commit();
    }

    public void MarkRead(Guid id)
    {
        var n = _items.FirstOrDefault(x => x.Id == id);
        if (n is null || n.Read) return;
        n.Read = true;
        Commit();
    }

    public void MarkAllRead()
    {
        // An empty list also counts as all read, so nothing is saved and Changed isn't raised.
        if (_items.All(n => n.Read)) return;
        foreach (var n in _items) n.Read = true;
        Commit();
    }

    /// Removes one item, returning what it had and where it was, or nothing if it had
    /// already gone.
    public (NotificationRecord Record, int Index)? Remove(Guid id)
    {
        var index = _items.FindIndex(n => n.Id == id);
        if (index < 0) return null;
        var record = _items[index];
        _items.RemoveAt(index);
        Commit();
        return (record, index);
    }

    /// Put back something removed, at its old place.
    public void Restore(NotificationRecord record, int index)
    {
        if (_items.Any(n => n.Id == record.Id)) return; // already there, a second undo's no-op
        // The list may have shrunk since the removal; an old index of 5 with 3 items left clamps
        // to 3, appending at the end.
        _items.Insert(Math.Clamp(index, 0, _items.Count), record);
        // Restoring into a full list makes 201 items, so the tail is trimmed here as in Add.
        if (_items.Count > MaxItems) _items.RemoveRange(MaxItems, _items.Count - MaxItems);
        Commit();
    }

    public IReadOnlyList<NotificationRecord> Clear()
    {
        // The copy is taken before clearing so the caller can later pass it to RestoreAll; an
        // empty list returns without saving or raising Changed.
        var cleared = _items.ToList();
        if (cleared.Count == 0) return cleared;
        _items.Clear();
        Commit();
        return cleared;
    }

    public void RestoreAll(IReadOnlyList<NotificationRecord> records)
    {
        _items.Clear();
        // This replaces rather than merges, keeping the given order and only its first MaxItems.
        _items.AddRange(records.Take(MaxItems));
        Commit();
    }

    private void Commit()
    {
        Save();
        // Save logs its failures instead of throwing, so Changed is raised even when the file
        // wasn't written.
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void Load()
    {
        if (!File.Exists(_file)) return;
        try
        {
            var loaded = JsonSerializer.Deserialize<List<NotificationRecord>>(
                File.ReadAllText(_file), NotificationJsonContext.Default.ListNotificationRecord);
            if (loaded is not null)
                _items.AddRange(loaded.OrderByDescending(n => n.Time).Take(MaxItems));
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException or NotSupportedException)
        {
            _logger.LogWarning(ex, "Notification history unreadable; starting empty");
            // Renaming the bad file stops the next load from failing on it again; if the rename
            // fails, the file stays where it is.
            try { File.Move(_file, _file + ".damaged", overwrite: true); }
            catch (Exception moveEx) when (moveEx is IOException or UnauthorizedAccessException) { /* kept in place; starting empty is the fallback */ }
        }
    }

    private void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
            var temp = _file + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_items, NotificationJsonContext.Default.ListNotificationRecord));
            // Writing to the temp file first means the main file is only replaced once the new
            // content has been fully written.
            File.Move(temp, _file, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogError(ex, "Couldn't save notification history to {File}", _file);
        }
    }
}

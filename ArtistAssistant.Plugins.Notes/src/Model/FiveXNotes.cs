using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>The note 5.x's WorkTracker kept: the "Notes" string of its tracker_data.json.</summary>
public static class FiveXNotes
{
    /// <summary>Null where the file holds no note, or isn't the JSON expected (the log says which).</summary>
    public static (string Text, DateTime LastWrite)? ReadWorkTrackerNote(Stream stream, DateTime lastWrite, ILogger logger)
    {
        try
        {
            using JsonDocument json = JsonDocument.Parse(stream);
            if (json.RootElement.ValueKind == JsonValueKind.Object
                && json.RootElement.TryGetProperty("Notes", out JsonElement notes)
                && notes.ValueKind == JsonValueKind.String
                && notes.GetString() is { Length: > 0 } text)
                return (text, lastWrite);
            logger.LogInformation("The 5.x WorkTracker data holds no note");
            return null;
        }
        catch (JsonException ex)
        {
            logger.LogInformation("The 5.x WorkTracker data isn't readable JSON: {Error}", ex.Message);
            return null;
        }
    }
}

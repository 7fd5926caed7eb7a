namespace ArtistAssistant.Core.Backup;

/// <summary>
/// Archive metadata (manifest.json inside the zip).
/// </summary>
internal sealed record BackupManifest(
    int Format,
    string AppVersion,
    DateTimeOffset Created);

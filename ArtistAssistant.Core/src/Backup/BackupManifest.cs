namespace ArtistAssistant.Core.Backup;

/// <summary>
/// Archive metadata (backup.json inside the zip).
/// </summary>
/// <param name="Format">
/// What layout this backup was made in, so a future app knows what
/// it is opening.
/// </param>
/// <param name="AppVersion">
/// What version of Artist Assistant made it.
/// </param>
/// <param name="Created">
/// When it was made.
/// </param>
internal sealed record BackupManifest(
    int Format,
    string AppVersion,
    DateTimeOffset Created);

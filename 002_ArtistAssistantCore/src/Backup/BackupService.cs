namespace ArtistAssistant.Core.Backup;

/// <summary>
/// What is wrong with a backup file that was given to us — so the
/// message says the right thing.
/// </summary>
public enum BackupProblem
{
    /// <summary>
    /// NotABackup is zero, the value an unset BackupProblem holds, so a default reads as not a
    /// backup rather than damaged.
    /// </summary>
    NotABackup,
    Damaged,
}

/// <summary>
/// The backup's self-description.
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
public sealed record BackupManifest(int Format, string AppVersion, DateTimeOffset Created);

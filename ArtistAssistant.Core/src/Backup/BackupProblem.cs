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

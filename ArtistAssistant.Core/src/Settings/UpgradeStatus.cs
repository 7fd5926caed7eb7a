namespace ArtistAssistant.Core.Settings;

/// <summary>
/// Where the upgrade stands.
/// </summary>
public enum UpgradeState
{
    /// <summary>
    /// NotStarted is zero, so a default-initialised state reads as not started.
    /// </summary>
    NotStarted,
    InProgress,
    Done,
    Later,
    FreshStart,
}

/// <summary>
/// The state of one removal step during the upgrade.
/// </summary>
public enum UpgradeRemoveStep
{
    Queued,
    Done,
    Held,
    Kept,
}

/// <summary>
/// The state of one tool step during the upgrade.
/// </summary>
public enum UpgradeToolStep
{
    Queued,
    Installed,
    Imported,
    Failed,

    /// <summary>Installed, with its data being brought over.</summary>
    Importing,
}

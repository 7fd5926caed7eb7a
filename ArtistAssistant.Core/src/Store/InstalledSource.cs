namespace ArtistAssistant.Core.Store;

/// <summary>
/// Where an installed plugin came from.
/// </summary>
public enum InstalledSource
{
    /// <summary>Installed from the store catalog.</summary>
    Store,

    /// <summary>Installed from a file.</summary>
    File,

    /// <summary>Not listed in the catalog.</summary>
    NotListed,

    /// <summary>Not judged: the plugin is gone or its installed version can't be read.</summary>
    Unknown,
}

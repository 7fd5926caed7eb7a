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
}

namespace ArtistAssistant.Core.Store;

/// <summary>
/// What a plugin page should show about a plugin — the installed
/// and the published side laid out into one.
/// </summary>
public enum StorePluginState
{
    /// <summary>Published but not installed.</summary>
    NotInstalled,

    /// <summary>Installed.</summary>
    Installed,

    /// <summary>Installed, but switched off.</summary>
    InstalledOff,

    /// <summary>Installed, and a newer version is published.</summary>
    UpdateAvailable,

    /// <summary>The change waits for the next start.</summary>
    RestartPending,

    /// <summary>Published, but only for a newer app version.</summary>
    NeedsNewerApp,
}

/// <summary>
/// How a catalog fetch went.
/// </summary>
public enum CatalogOutcome
{
    /// <summary>Fetched fresh.</summary>
    Fresh,

    /// <summary>Shown from the cache since there was no network.</summary>
    CachedOffline,

    /// <summary>Shown from the cache since the store did not respond.</summary>
    CachedNotResponding,

    /// <summary>No network and nothing cached.</summary>
    Offline,

    /// <summary>The store did not respond and nothing is cached.</summary>
    NotResponding,

    /// <summary>There is no store for this app version.</summary>
    NoStoreForVersion,

    /// <summary>The catalog is empty.</summary>
    Empty,
}

/// <summary>
/// Which store failure is simulated, if any.
/// </summary>
public enum StoreSimulation
{
    /// <summary>
    /// None is zero and the default, so unless one is set, no store failure is simulated.
    /// </summary>
    None,

    /// <summary>The store cannot be reached.</summary>
    Offline,

    /// <summary>The store does not respond.</summary>
    NotResponding,

    /// <summary>The store is not found.</summary>
    NotFound,
}

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// The state of installed plugins.
/// </summary>
public sealed class PluginStateFile
{
    /// <summary>
    /// The version the plugin state file is written with.
    /// </summary>
    public const int CurrentSchemaVersion = 1;

    public int SchemaVersion { get; set; } = CurrentSchemaVersion;

    public List<InstalledPluginState> Plugins { get; set; } = [];
}

public sealed class InstalledPluginState
{
    /// <summary>
    /// The plugin this entry records.
    /// </summary>
    public string Id { get; set; } = "";

    public string Version { get; set; } = "";

    public bool Enabled { get; set; } = true;

    public bool ShowInNavigation { get; set; } = true;

    public bool NotificationsEnabled { get; set; } = true;

    public List<string> RevokedPermissions { get; set; } = [];

    public List<string> StaleVersions { get; set; } = [];

    /// <summary>
    /// Defaults to the time this object is created, so an entry read without the field gets the
    /// load time.
    /// </summary>
    public DateTimeOffset InstalledAt { get; set; } = DateTimeOffset.Now;

    public string? SignedBy { get; set; }

    /// <summary>Where the plugin was installed from.</summary>
    public string? Source { get; set; }

    /// <summary>
    /// Null unless the plugin came through an import from an older version.
    /// </summary>
    public DateTimeOffset? LegacyImportedAt { get; set; }

    /// <summary>The plugin's folder is still waiting to be removed.</summary>
    public bool PendingRemoval { get; set; }
}

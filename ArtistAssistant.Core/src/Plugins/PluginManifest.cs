using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.IO;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// The parts of a plugin's <c>manifest.json</c> the app itself reads; this copy
/// sits next to the installed files.
/// </summary>
public sealed class PluginManifest
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Version { get; set; } = "";
    public string Author { get; set; } = "";
    public string Description { get; set; } = "";

    /// <summary>The <c>MAJOR.MINOR</c> of the SDK the plugin was built against.</summary>
    public string SdkVersion { get; set; } = "";

    public PluginEntryPoint Entry { get; set; } = new();

    /// <summary>
    /// The grants this version asks for, as stable keys — <c>homeWidget</c>,
    /// <c>notifications</c>, <c>files.userPicked</c>, <c>network</c>, <c>legacyData</c>.
    /// </summary>
    public List<string> Permissions { get; set; } = [];

    public List<PluginDependency> Dependencies { get; set; } = [];

    /// <summary><see cref="Version"/> parsed, used once <see cref="ManifestReader.Validate"/> has run.</summary>
    [JsonIgnore]
    public SemVersion ParsedVersion => SemVersion.Parse(Version);

    /// <summary>The entry assembly's simple name.</summary>
    [JsonIgnore]
    public string EntryAssemblyName => Path.GetFileNameWithoutExtension(Entry.Assembly);
}

public sealed class PluginEntryPoint
{
    /// <summary>Path inside the package, e.g. <c>lib/MyPlugin.dll</c>.</summary>
    public string Assembly { get; set; } = "";

    /// <summary>Full name, e.g. <c>MyPlugin.Plugin</c>.</summary>
    public string Type { get; set; } = "";
}

public sealed class PluginDependency
{
    public string Id { get; set; } = "";

    /// <summary>
    /// The version the dependency must be at least, NuGet-style:
    /// <c>1.2.0</c> and <c>&gt;=1.2.0</c> are both "1.2.0 or later".
    /// </summary>
    public string Version { get; set; } = "";

    /// <summary>
    /// Leading and trailing spaces are allowed, e.g. " &gt;= 2.0.0 " gives 2.0.0; any other range
    /// form fails.
    /// </summary>
    public bool TryGetMinimum(out SemVersion minimum)
    {
        var text = Version.Trim();
        if (text.StartsWith(">=", StringComparison.Ordinal))
        {
            text = text[2..].Trim();
        }
        return SemVersion.TryParse(text, out minimum);
    }
}

/// <summary>
/// Every permission key a manifest may name. Some of them can be switched off
/// afterwards without disabling the plugin.
/// </summary>
public static class PluginPermissions
{
    /// <summary>Offer a tile for the home screen.</summary>
    public const string HomeWidget = "homeWidget";

    /// <summary>Post notifications.</summary>
    public const string Notifications = "notifications";

    /// <summary>Open and save files the user picked in a dialog.</summary>
    public const string FilesUserPicked = "files.userPicked";

    /// <summary>Make outbound network requests.</summary>
    public const string Network = "network";

    /// <summary>Read and write the app's own data files.</summary>
    public const string LegacyData = "legacyData";

    /// <summary>
    /// Validate refuses any permission key not listed here.
    /// </summary>
    public static readonly IReadOnlyList<string> Known =
    [
        HomeWidget, Notifications, FilesUserPicked, Network, LegacyData,
    ];

    /// <summary>What the user can switch off on its own without disabling the plugin.</summary>
    public static bool IsRevocable(string key) =>
        key is HomeWidget or Notifications or FilesUserPicked or LegacyData;
}

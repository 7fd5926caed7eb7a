/*
 * A static constructor reads this assembly's version and metadata attributes once and exposes them
 * as read-only properties.
 */
using System.Reflection;

namespace ArtistAssistant.App.Services;

/// <summary>
/// Build facts read once from this assembly's own attributes.
/// </summary>
public static class AppInfo
{
    public static string Version { get; }
    public static string? StoreCatalogUrl { get; }
    public static bool FiveXRemoval { get; }
    public static string? UpdateFeedUrl { get; }

    static AppInfo()
    {
        var assembly = typeof(AppInfo).Assembly;
        // Drops build metadata after '+', so "6.1.0+abc" gives "6.1.0"; without that attribute it
        // falls back to the three-part assembly version.
        Version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
                  ?? assembly.GetName().Version?.ToString(3)
                  ?? "6.0.0";
        StoreCatalogUrl = Metadata("AAStoreCatalogUrl") is { Length: > 0 } catalog ? catalog : null;
        // Case-sensitive: only exactly "true" turns this on.
        FiveXRemoval = Metadata("AAFiveXRemoval") == "true";
        UpdateFeedUrl = Metadata("AAUpdateFeedUrl") is { Length: > 0 } feed ? feed : null;

        // Takes the first attribute with a matching key; a missing key gives null.
        string? Metadata(string key) =>
            assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;
    }
}

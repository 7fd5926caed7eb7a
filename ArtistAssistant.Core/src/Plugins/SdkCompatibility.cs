using System;
using System.Globalization;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// The MAJOR.MINOR scheme the host ships under: a plugin is compatible when it
/// declares the same major as the host and a minor no newer than the host's.
/// An old host simply refuses a plugin that wants something it doesn't have yet.
/// </summary>
public static class SdkCompatibility
{
    /// <summary>
    /// Only exactly two digit-only parts parse, so "1.2.3", "1" and "1.-2" are all refused and
    /// major and minor come back as 0.
    /// </summary>
    public static bool TryParse(string? text, out int major, out int minor)
    {
        major = minor = 0;
        var parts = text?.Trim().Split('.');
        return parts is { Length: 2 }
            && int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out major)
            && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minor);
    }

    /// <summary>
    /// Example: with host "2.3", a plugin needing "2.1" or "2.3" passes, while "2.4" and "3.0"
    /// fail. If either string doesn't parse, the answer is false.
    /// </summary>
    public static bool IsCompatible(string pluginSdk, string hostSdk)
        => TryParse(pluginSdk, out var pMajor, out var pMinor)
        && TryParse(hostSdk, out var hMajor, out var hMinor)
        && pMajor == hMajor && pMinor <= hMinor;
}

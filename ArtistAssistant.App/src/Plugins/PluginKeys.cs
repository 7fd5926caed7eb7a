namespace ArtistAssistant.App.Plugins;

/// <summary>
/// Host keys a plugin's pages live under in <c>ShellNavigation</c>.
///
/// Every key names the plugin it belongs to, so the plugin can be recovered from the key alone.
/// </summary>
public static class PluginKeys
{
    /// <summary>
    /// SettingsPrefix does not start with PagePrefix ("plugin-" versus "plugin:"), so the two key
    /// kinds never overlap.
    /// </summary>
    public const string PagePrefix = "plugin:";
    public const string SettingsPrefix = "plugin-settings:";

    /// <summary>
    /// Host key of a page.
    /// </summary>
    public static string Page(string pluginId, string pageKey) => PagePrefix + pluginId + "/" + pageKey;

    /// <summary>
    /// Host key of the progress page shown while a plugin gets some code.
    /// </summary>
    public static string Placeholder(string pluginId) => PagePrefix + pluginId;

    /// <summary>
    /// Host key of a plugin's settings.
    /// </summary>
    public static string Settings(string pluginId) => SettingsPrefix + pluginId;

    /// <summary>
    /// Returns a value indicating whether the host key refers to a plugin page.
    /// </summary>
    public static bool IsPluginPage(string? key) => key?.StartsWith(PagePrefix, StringComparison.Ordinal) ?? false;

    /// <summary>
    /// Returns a value indicating whether the host key refers to a plugin's settings.
    /// </summary>
    public static bool IsPluginSettings(string? key) => key?.StartsWith(SettingsPrefix, StringComparison.Ordinal) ?? false;

    /// <summary>
    /// Identifier of the plugin a key belongs to, or <c>null</c> if it is not a plugin key.
    /// </summary>
    public static string? PluginId(string? key)
    {
        // Settings are checked first and return everything after the prefix, slashes included.
        if (IsPluginSettings(key))
            return key![SettingsPrefix.Length..];
        if (!IsPluginPage(key))
            return null;

        var composite = key![PagePrefix.Length..];
        var slash = composite.IndexOf('/');
        // The identifier stops at the first slash, so it assumes plugin identifiers contain none.
        // Example: "plugin:brush/main" gives "brush".
        return slash < 0 ? composite : composite[..slash];
    }
}

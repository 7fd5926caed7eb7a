namespace ArtistAssistant.App.Services.Store;

/// <summary>Host keys of the store's detail pages; like PluginKeys, each key names its plugin.</summary>
public static class StoreKeys
{
    public const string DetailsPrefix = "store:";

    public static string Details(string pluginId) => DetailsPrefix + pluginId;

    public static bool IsDetails(string? key) => key?.StartsWith(DetailsPrefix, StringComparison.Ordinal) ?? false;

    /// <summary>The plugin a details key is for, or <c>null</c> if it is not one.</summary>
    public static string? PluginId(string? key) => IsDetails(key) ? key![DetailsPrefix.Length..] : null;
}

/*
 * String keys for the main pages, passed to navigation to pick a page.
 */
namespace ArtistAssistant.App.Services;

public static class PageKeys
{
    public const string Home = "home";
    public const string PluginManager = "plugins";
    public const string Settings = "settings";
    public const string Debug = "debug";
}

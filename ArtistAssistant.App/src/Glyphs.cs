/*
 * Holds glyph strings for icons, such as the one used for plugins.
 */
namespace ArtistAssistant.App;

public static class Glyphs
{
    public const string Plugin = "\uEA86";
}

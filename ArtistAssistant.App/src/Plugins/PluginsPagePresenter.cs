/*
 * Builds the text and visuals used to show plugins. PermissionText turns permission identifiers
 * into localized consent lines. PluginTile makes a square tile that shows the plugin's icon, or a
 * fallback glyph colored by whether the plugin is signed. When icon bytes are given, the image is
 * filled asynchronously after Create returns.
 */
using ArtistAssistant.App.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Streams;

namespace ArtistAssistant.App.Plugins;

public static class PermissionText
{
    /// <summary>
    /// Two fixed lines always come first, then one line per permission in input order. The sequence
    /// is lazy, so Loc.Get runs only when it is enumerated.
    /// </summary>
    public static IEnumerable<string> ConsentLines(IEnumerable<string> permissions)
    {
        yield return Loc.Get("Perm_Data");
        yield return Loc.Get("Perm_Pages");
        foreach (var permission in permissions)
            yield return Line(permission);
    }

    /// <summary>
    /// Unrecognized identifiers are returned unchanged as their own display text.
    /// </summary>
    public static string Line(string permission) => permission switch
    {
        "homeWidget" => Loc.Get("Perm_HomeWidget"),
        "notifications" => Loc.Get("Perm_Notifications"),
        "files.userPicked" => Loc.Get("Perm_Files"),
        "network" => Loc.Get("Perm_Network"),
        "legacyData" => Loc.Get("Perm_LegacyData"),
        _ => permission,
    };
}


public static class PluginTile
{
    public static FrameworkElement Create(bool signed, double size, byte[]? icon = null, string? iconPath = null)
    {
        var resources = Application.Current.Resources;
        var tile = new Border
        {
            Width = size,
            Height = size,
            CornerRadius = new CornerRadius(size is >= 44 and <= 48 ? 10 : Math.Round(size * 0.22)),
            Background = (Brush)resources[signed ? "AAPluginTileSignedFillBrush" : "AAPluginTileUnsignedFillBrush"],
        };
        AutomationProperties.SetAccessibilityView(tile, Microsoft.UI.Xaml.Automation.Peers.AccessibilityView.Raw);
        if (icon is not null || iconPath is not null)
        {
            var image = new BitmapImage { DecodePixelWidth = (int)(size * 2) };
            // When both sources are given, iconPath is used and the bytes are ignored.
            if (iconPath is not null)
                image.UriSource = new Uri(iconPath);
            else
                _ = WriteAsync(new InMemoryRandomAccessStream(), icon!, image);
            tile.Child = new Image { Source = image, Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill };
            // The fill brush is cleared so it does not show behind the icon.
            tile.Background = null;
        }
        else
        {
            tile.Child = new FontIcon
            {
                Glyph = "\uE7B8",
                FontSize = Math.Round(size * 0.45),
                Foreground = (Brush)resources[signed ? "AAPluginTileSignedGlyphBrush" : "AAPluginTileUnsignedGlyphBrush"]
            };
        }
        return tile;
    }

    private static async Task WriteAsync(InMemoryRandomAccessStream stream, byte[] bytes, BitmapImage image)
    {
        using (var writer = new DataWriter(stream.GetOutputStreamAt(0)))
        {
            writer.WriteBytes(bytes);
            await writer.StoreAsync();
        }
        // Rewinds the stream so the image is decoded from the first byte.
        stream.Seek(0);
        await image.SetSourceAsync(stream);
    }
}

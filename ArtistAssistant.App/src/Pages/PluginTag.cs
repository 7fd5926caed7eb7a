using Microsoft.UI.Xaml.Media;

namespace ArtistAssistant.App.Pages;

/// <summary>
/// A small UI tag shown alongside a plugin.
/// </summary>
public sealed record PluginTag(string Label, Brush Fill, Brush Foreground);

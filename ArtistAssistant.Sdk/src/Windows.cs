/*
 * Lets a plugin open floating windows: Open takes a title, a content factory, a starting size and
 * an always-on-top flag, and returns a handle whose title, topmost state, opacity and bounds can
 * change until it closes.
 */
using Microsoft.UI.Xaml;

namespace ArtistAssistant.Sdk;

public interface IPluginWindows
{
    IPluginWindow Open(PluginWindowOptions options);
}

/// <summary>A free-floating window the plugin opened; bounds are in DIPs.</summary>
public interface IPluginWindow
{
    bool IsOpen { get; }
    string Title { get; set; }
    bool AlwaysOnTop { get; set; }
    double Opacity { get; set; }
    PluginWindowBounds Bounds { get; set; }
    event EventHandler BoundsChanged;
    void Activate();
    void Close();
    event EventHandler Closed;
}

public sealed record PluginWindowOptions(string Title, Func<FrameworkElement> CreateContent, double Width, double Height,
    bool AlwaysOnTop);

public readonly record struct PluginWindowBounds(double X, double Y, double Width, double Height);

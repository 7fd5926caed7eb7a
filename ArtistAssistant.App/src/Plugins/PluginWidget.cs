using Microsoft.UI.Xaml;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// A plugin's widget, by its slot key and view.
/// </summary>
public sealed class PluginWidget
{
    public PluginWidget(PluginRuntime owner, WidgetRegistration registration)
    {
        Owner = owner;
        Registration = registration;
        // Same form as page keys but without the "plugin:" prefix, e.g. "brush/clock".
        HostKey = owner.Id + "/" + registration.Key;
    }

    /// <summary>Plugin the widget belongs to.</summary>
    public PluginRuntime Owner { get; }

    /// <summary>The plugin's registration.</summary>
    public WidgetRegistration Registration { get; }

    /// <summary>Slot key the widget is shown under.</summary>
    public string HostKey { get; }

    /// <summary>
    /// The widget's view, built the first time it is shown.
    /// </summary>
    internal FrameworkElement? View { get; set; }

    /// <summary>
    /// Whether building the widget's view failed.
    /// </summary>
    internal bool Failed { get; set; }
}

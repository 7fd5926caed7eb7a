/*
 * Each item method returns the builder, so a whole settings page is described by one chain of
 * calls. Keyed items store a value under their key, and Get and Set read and write that value.
 * Button, Info, Custom and Group take no key, so Get and Set can't reach them.
 */
using Microsoft.UI.Xaml;

namespace ArtistAssistant.Sdk;

/// <summary>Describes the plugin's settings page, item by item, and reads and writes the stored values.</summary>
public interface IPluginSettingsBuilder
{
    IPluginSettingsBuilder Toggle(string key, string title, string? description, bool defaultValue);
    IPluginSettingsBuilder Choice(string key, string title, string? description,
        IReadOnlyList<(string Value, string Label)> options, string defaultValue);
    /// <summary>
    /// The value is held between min and max, and defaultValue is expected to fall in that range.
    /// </summary>
    IPluginSettingsBuilder Number(string key, string title, string? description, double min, double max, double defaultValue);
    IPluginSettingsBuilder Text(string key, string title, string? description, string defaultValue);
    IPluginSettingsBuilder Button(string title, string? description, string buttonLabel, Func<Task> onClick);
    IPluginSettingsBuilder Info(string title, string? description);
    /// <summary>
    /// Unlike the other keyed items, a secret is given no default value.
    /// </summary>
    IPluginSettingsBuilder Secret(string key, string title, string? description);
    IPluginSettingsBuilder Custom(string title, string? description, Func<FrameworkElement> createView);
    IPluginSettingsBuilder Group(string title);
    T Get<T>(string key);
    void Set<T>(string key, T value);
    event EventHandler<string> Changed;
}

using Microsoft.UI.Xaml;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// A control a plugin contributed to the settings page.
/// </summary>
public sealed class PluginSettingItem
{
    /// <summary>Kind of the item, deciding which of the members below apply.</summary>
    public required PluginSettingKind Kind { get; init; }

    /// <summary>Key the value is stored under in the plugin's per plugin settings bag.</summary>
    public string? Key { get; init; }

    /// <summary>Label of the item.</summary>
    public required string Title { get; init; }

    /// <summary>
    /// Explains the item, under the title in the settings page.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>Choices of a <see cref="PluginSettingKind.Choice"/>, value and label pairs.</summary>
    public IReadOnlyList<(string Value, string Label)> Options { get; init; } = [];

    /// <summary>
    /// Value of a <see cref="PluginSettingKind.Toggle"/> and <see cref="PluginSettingKind.Number"/> until changed.
    /// </summary>
    public object? DefaultValue { get; init; }
    /// <summary>
    /// Bounds of a Number item; both default to 0 and nothing here checks Min is at most Max.
    /// </summary>
    public double Min { get; init; }
    public double Max { get; init; }

    /// <summary>Text of the button of a <see cref="PluginSettingKind.Button"/>.</summary>
    public string? ButtonLabel { get; init; }

    /// <summary>Invoked when the button is clicked.</summary>
    public Func<Task>? OnClick { get; init; }

    /// <summary>
    /// Builds the editor of a <see cref="PluginSettingKind.Custom"/>.
    /// </summary>
    public Func<FrameworkElement>? CreateView { get; init; }
}

using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Input;
using Windows.System;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// A plugin's command.
/// </summary>
public sealed class PluginCommand
{
    /// <summary>
    /// acceptedGesture is expected to be already normalised or null; it is stored unchecked.
    /// </summary>
    public PluginCommand(PluginRuntime owner, CommandRegistration registration, string? acceptedGesture)
    {
        Owner = owner;
        Registration = registration;
        // Scopes the plugin's own command id, so two plugins may use the same id.
        HostId = owner.Id + "/" + registration.Id;
        Gesture = acceptedGesture;
    }

    /// <summary>Plugin the command belongs to.</summary>
    public PluginRuntime Owner { get; }

    /// <summary>The plugin's registration.</summary>
    public CommandRegistration Registration { get; }

    /// <summary>Identifier the host refers to the command by, scoping <see cref="CommandRegistration.Id"/> to its plugin.</summary>
    public string HostId { get; }

    /// <summary>The gesture, normalised into the form the host parses, or <c>null</c> if unset or rejected.</summary>
    public string? Gesture { get; }
}

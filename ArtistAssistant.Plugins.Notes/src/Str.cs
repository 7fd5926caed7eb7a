/*
 * Declares the plugin's string-extension type, deriving from the SDK base.
 */
using ArtistAssistant.Sdk;

namespace ArtistAssistant.Plugins.Notes;

public sealed class Str : PluginStringExtension;

using System.Text.Json.Serialization;

namespace ArtistAssistant.Core.Plugins;

[JsonSourceGenerationOptions(
    WriteIndented = true,
    PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(PluginManifest))]
[JsonSerializable(typeof(List<TrustedPublisher>))]
[JsonSerializable(typeof(PluginSignatureFile))]
[JsonSerializable(typeof(PluginStateFile))]
internal sealed partial class PluginJsonContext : JsonSerializerContext
{
}

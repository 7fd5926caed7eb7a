namespace ArtistAssistant.Sdk;

/// <summary>A plugin's entry point: the host activates it with its context and deactivates it on unload.</summary>
public interface IPlugin
{
    Task ActivateAsync(IPluginContext context, CancellationToken cancellationToken);
    Task DeactivateAsync();
}

/*
 * Lifecycle states of a plugin: off, not loaded, loading, running, failed, crashed or paused.
 */
namespace ArtistAssistant.App.Plugins;

public enum PluginState
{
    Off = 0,
    NotLoaded = 1,
    Loading = 2,
    Running = 3,
    Failed = 4,
    Crashed = 5,
    Paused = 6,
}

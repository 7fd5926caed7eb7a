using System.Reflection;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// A plugin together with what the current session knows about it.
/// </summary>
public sealed class PluginRuntime
{
    /// <summary>
    /// State starts at its default value and the contribution lists start empty.
    /// </summary>
    internal PluginRuntime(InstalledPlugin installed)
    {
        Installed = installed;
    }

    /// <summary>
    /// The installed plugin this was built from.
    /// </summary>
    public InstalledPlugin Installed { get; internal set; }

    /// <summary>Identifier of the plugin.</summary>
    public string Id => Installed.Id;

    /// <summary>Display name of the plugin.</summary>
    public string Name => Installed.Name;

    /// <summary>The plugin's manifest.</summary>
    public PluginManifest Manifest => Installed.Manifest;

    /// <summary>Where the plugin is in its life.</summary>
    public PluginState State { get; internal set; }

    /// <summary>Why the plugin is <see cref="PluginState.Failed"/>.</summary>
    public string? FailureReason { get; internal set; }

    /// <summary>Why the plugin is <see cref="PluginState.Failed"/> or <see cref="PluginState.Crashed"/>.</summary>
    public Exception? Error { get; internal set; }

    /// <summary>
    /// Whether an action that needs a restart was applied since the last one.
    /// </summary>
    public bool RestartPending { get; internal set; }

    /// <summary>
    /// Whether the plugin has something worth noticing.
    /// </summary>
    public bool Attention { get; internal set; }

    /// <summary>
    /// Whether the plugin runs or is ready to.
    /// </summary>
    public bool IsEnabled => Installed.State.Enabled;

    /// <summary>
    /// Whether the plugin is marked for removal.
    /// </summary>
    public bool IsRemoved => Installed.State.PendingRemoval;

    /// <summary>
    /// Whether the package carries a signature.
    /// </summary>
    public bool IsSigned => Installed.IsSigned;

    /// <summary>
    /// Whether the package was signed by the official publisher.
    /// </summary>
    public bool IsOfficial => Installed.State.SignedBy == "Artist Assistant";

    /// <summary>
    /// Whether the plugin is in a state the user should look at.
    /// </summary>
    public bool HasProblem => State is PluginState.Failed or PluginState.Crashed;

    /// <summary>
    /// These four are set together while code loads; IsCodeLoaded checks only Assembly.
    /// </summary>
    internal PluginLoadContext? LoadContext { get; set; }
    internal Assembly? Assembly { get; set; }
    internal IPlugin? Instance { get; set; }
    internal PluginContext? Context { get; set; }

    /// <summary>
    /// Version the loaded instance was initialised at.
    /// </summary>
    internal string? LoadedVersion { get; set; }

    /// <summary>
    /// Whether the plugin's assembly is loaded.
    /// </summary>
    public bool IsCodeLoaded => Assembly is not null;

    /// <summary>
    /// Pages the plugin contributed.
    /// </summary>
    internal List<PluginPage> Pages { get; } = [];

    /// <summary>
    /// Widgets the plugin contributed.
    /// </summary>
    internal List<PluginWidget> Widgets { get; } = [];

    /// <summary>
    /// Commands the plugin contributed.
    /// </summary>
    internal List<PluginCommand> Commands { get; } = [];

    /// <summary>
    /// Settings the plugin contributed.
    /// </summary>
    internal List<PluginSettingItem> SettingItems { get; } = [];

    /// <summary>
    /// Pages the plugin contributed.
    /// </summary>
    public IReadOnlyList<PluginPage> RegisteredPages => Pages;

    /// <summary>
    /// Widgets the plugin contributed.
    /// </summary>
    public IReadOnlyList<PluginWidget> RegisteredWidgets => Widgets;

    /// <summary>
    /// Commands the plugin contributed.
    /// </summary>
    public IReadOnlyList<PluginCommand> RegisteredCommands => Commands;

    /// <summary>
    /// Settings the plugin contributed.
    /// </summary>
    public IReadOnlyList<PluginSettingItem> RegisteredSettings => SettingItems;

    /// <summary>
    /// Host key of the progress page the loading of this plugin happens under.
    /// </summary>
    public string PlaceholderKey => PluginKeys.Placeholder(Id);

    /// <summary>
    /// Shows the installed version, not LoadedVersion.
    /// </summary>
    public override string ToString() => $"{Id} {Installed.State.Version} [{State}]";
}

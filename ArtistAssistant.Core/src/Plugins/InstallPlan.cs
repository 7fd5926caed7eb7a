namespace ArtistAssistant.Core.Plugins;

/// <summary>What installing a package would do to this computer, decided before anything changes.</summary>
public sealed record InstallPlan(
    InstallKind Kind,
    PluginPackage Package,
    InstalledPlugin? Existing);

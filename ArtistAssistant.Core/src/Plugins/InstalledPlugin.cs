using System.IO;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// One plugin installed on this computer, read from <c>plugins.json</c> and from the
/// plugin's own <c>manifest.json</c>. A version whose manifest can't be read still
/// shows up — with <see cref="Problem"/> set — so packages installed by something
/// older are listed rather than silently disappearing.
/// </summary>
public sealed class InstalledPlugin
{
    internal InstalledPlugin(InstalledPluginState state, PluginManifest manifest, string folder, string? problem)
    {
        State = state;
        Manifest = manifest;
        Folder = folder;
        Problem = problem;
    }

    public InstalledPluginState State { get; }
    public PluginManifest Manifest { get; }

    public string Id => State.Id;
    public string Name => Manifest.Name;

    /// <summary>…\Plugins\com.example.foo\1.0.0.</summary>
    public string Folder { get; }

    public string LibFolder => Path.Combine(Folder, "lib");

    /// <summary>
    /// Manifest paths use forward slashes (Validate normalises them), so they are turned into this
    /// platform's separator before joining to the install folder.
    /// </summary>
    public string EntryAssemblyPath =>
        Path.Combine(Folder, Manifest.Entry.Assembly.Replace('/', Path.DirectorySeparatorChar));

    /// <summary>
    /// The plugin's own icon, when it ships one. Null when the file is missing.
    /// </summary>
    public string? IconPath =>
        File.Exists(Path.Combine(Folder, "icon.png")) ? Path.Combine(Folder, "icon.png") : null;

    /// <summary>
    /// Why this install is off or won't start; null when nothing is wrong. Permissions that
    /// are off but revocable don't count — the plugin is merely missing those features.
    /// </summary>
    public string? Problem { get; }

    public bool IsSigned => State.SignedBy is not null;

    public bool HasPermission(string key) => Manifest.Permissions.Contains(key);
    /// <summary>
    /// A key counts as granted only when this version's manifest asks for it and the user hasn't
    /// revoked it; revoking a key the manifest never names has no effect.
    /// </summary>
    public bool IsGranted(string key) => HasPermission(key) && !State.RevokedPermissions.Contains(key);
}

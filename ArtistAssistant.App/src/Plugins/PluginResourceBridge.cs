using System.Collections.Concurrent;
using System.IO;
using Microsoft.Windows.ApplicationModel.Resources;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// Points individual plugin resources at the plugin's own folder.
///
/// A lookup the resource manager cannot answer itself is passed to a handler that maps
/// <c>Files/&lt;assembly&gt;/&lt;path&gt;</c> to a file in the folder registered for that assembly.
/// </summary>
public static class PluginResourceBridge
{
    /// <summary>
    /// Replaces the logger on every call, so the last caller's logger is used by all managers.
    /// </summary>
    public static Microsoft.Windows.ApplicationModel.Resources.ResourceManager Create(ILogger logger)
    {
        _logger = logger;

        var manager = new Microsoft.Windows.ApplicationModel.Resources.ResourceManager();
        // Only lookups the manager fails on reach the handler; packaged resources are never
        // redirected.
        manager.ResourceNotFound += OnResourceNotFound;
        return manager;
    }

    /// <summary>
    /// Associates an assembly with the folder its resource files are looked up in.
    /// </summary>
    public static void Register(string assemblyName, string libFolder)
    {
        // Registering the same assembly again overwrites its folder; names compare
        // case-insensitively.
        Roots[assemblyName] = libFolder;
    }

    private static void OnResourceNotFound(
        Microsoft.Windows.ApplicationModel.Resources.ResourceManager sender,
        ResourceNotFoundEventArgs args)
    {
        var path = ResolveFile(args.Name);
        if (path is not null)
        {
            args.SetResolvedCandidate(new ResourceCandidate(ResourceCandidateKind.FilePath, path));
            return;
        }

        // No candidate is set, so the lookup still fails; logging is skipped until Create has run.
        _logger?.LogDebug("Resource not found: {Name}", args.Name);
    }

    /// <summary>
    /// Maps a MRT Files/ path to a file in the plugin's folder.
    /// </summary>
    private static string? ResolveFile(string name)
    {
        const string prefix = "Files/";

        // Only Files/ lookups map to disk; other resource names are left unresolved.
        if (!name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            return null;

        // The first segment names the assembly whose folder is searched.
        var relative = name[prefix.Length..];
        var slash = relative.IndexOf('/');
        // slash <= 0 rejects both a missing segment and an empty assembly name such as "Files//x".
        if (slash <= 0 || !Roots.TryGetValue(relative[..slash], out var root))
            return null;

        var inner = relative[(slash + 1)..].Replace('/', Path.DirectorySeparatorChar);
        // The assembly-named subfolder is tried before the folder root. Example:
        // Files/Brush/img/a.png checks root\Brush\img\a.png, then root\img\a.png.
        foreach (var candidate in new[]
        {
            Path.Combine(root, relative[..slash], inner),
            Path.Combine(root, inner),
        })
        {
            if (File.Exists(candidate))
                return candidate;
        }
        return null;
    }

    private static ILogger? _logger;
    private static readonly ConcurrentDictionary<string, string> Roots =
        new(StringComparer.OrdinalIgnoreCase);
}

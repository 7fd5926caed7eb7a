using System.Reflection;
using System.Runtime.Loader;
using ArtistAssistant.Core.Plugins;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// Load context for one plugin.
///
/// Assemblies the host shares are left to the default context; everything else the plugin needs is
/// resolved from its own folder.
/// </summary>
public sealed class PluginLoadContext : AssemblyLoadContext
{
    /// <summary>
    /// Set outside the shown members; Load dereferences it for every assembly resolved from the
    /// plugin folder.
    /// </summary>
    private ILogger _logger;
    private readonly AssemblyDependencyResolver _resolver;

    /// <summary>Identifier of the plugin this context belongs to.</summary>
    public string PluginId { get; }

    /// <summary>A collectible context that resolves the plugin's own dependencies beside <paramref name="file"/>.</summary>
    public PluginLoadContext(string id, string file, ILogger logger) : base(id, isCollectible: true)
    {
        PluginId = id;
        _logger = logger;
        _resolver = new AssemblyDependencyResolver(file);
    }

    protected override Assembly? Load(AssemblyName name)
    {
        // Shared assemblies must come from the default context so types the host and plugin
        // exchange are the same type on both sides.
        if (name.Name is null || HostProvidedAssemblies.IsShared(name.Name))
            return null;

        // A null result defers to the default context, which shares the SDK with the host.
        var path = _resolver.ResolveAssemblyToPath(name);
        // A name the plugin's dependency file does not list also falls back to the default
        // context.
        if (path is null)
            return null;

        _logger.LogDebug("Plugin {Id}: {Assembly} from its folder", PluginId, name.Name);
        return LoadFromAssemblyPath(path);
    }

    protected override nint LoadUnmanagedDll(string unmanagedDllName)
    {
        var path = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
        // Zero lets the runtime fall back to its normal native library search.
        return path is null ? nint.Zero : LoadUnmanagedDllFromPath(path);
    }

    /// <summary>Finds the plugin whose code appears in an exception's call stack.</summary>
    public static string? FindPlugin(Exception exception)
    {
        // Walks the InnerException chain; the first plugin found wins, so an outer exception's
        // frames take priority over inner ones.
        for (var current = exception; current is not null; current = current.InnerException)
        {
            // Each aggregated exception is searched before the aggregate's own frames, and the
            // first match returns.
            if (current is AggregateException aggregate)
                foreach (var inner in aggregate.InnerExceptions)
                {
                    if (FindPlugin(inner) is { } fromInner)
                        return fromInner;
                }

            // false skips file and line information, which only the method is needed for.
            foreach (var frame in new System.Diagnostics.StackTrace(current, false).GetFrames())
            {
                // Frames without a method or declaring type, such as native or dynamic ones, are
                // skipped.
                if (frame.GetMethod()?.DeclaringType?.Assembly is not { } assembly)
                    continue;

                if (GetLoadContext(assembly) is PluginLoadContext context)
                    return context.PluginId;
            }
        }
        return null;
    }
}

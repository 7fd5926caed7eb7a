namespace ArtistAssistant.App.Services;

/// <summary>
/// Launch switches. <see cref="Parse"/> reads only <c>--minimized</c>, <c>--restart-wait &lt;pid&gt;</c>
/// and <c>.aaplugin</c> file arguments; the other members are left unset by it.
/// </summary>
public sealed record StartupOptions(
    bool Minimized,
    string? DataRoot,
    string? UiAuditOutput,
    IReadOnlyList<string> Files,
    int? RestartWaitPid,
    string? UpdateFeed,
    string[] Raw)
{
    /// <summary>Passed on autostart.</summary>
    public const string MinimizedArg = "--minimized";

    /// <summary>Followed by the pid of a process to wait for.</summary>
    public const string RestartWaitArg = "--restart-wait";

    public const string PluginExtension = ".aaplugin";

    public bool NoBundledPlugins { get; init; }

    public string? StoreCatalog { get; init; }

    public string? StoreSimulation { get; init; }

    public string? TestDisplay { get; init; }

    /// <summary>Pure — <paramref name="args"/> is <c>Environment.GetCommandLineArgs()[1..]</c>.</summary>
    public static StartupOptions Parse(string[] args)
    {
        var files = PluginFiles(args);
        // A missing value, a non-number or a switch with nothing after it all leave the pid null.
        int? restartWaitPid = int.TryParse(Value(RestartWaitArg), out var pid) ? pid : null;

        return new StartupOptions(
            args.Contains(MinimizedArg),
            DataRoot: null, UiAuditOutput: null, files, restartWaitPid, UpdateFeed: null, args);

        string? Value(string key)
        {
            var i = Array.IndexOf(args, key);
            // The value is the very next argument; only the first occurrence of the switch is
            // read.
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }
    }

    /// <summary>A <c>.aaplugin</c> positional except one that is really a <c>--plugin-check</c> value.</summary>
    public static List<string> PluginFiles(IEnumerable<string> args)
    {
        var list = args.ToList();
        // The extension check ignores case, so .AAPLUGIN files count as well.
        return list.Where((a, i) => a.EndsWith(PluginExtension, StringComparison.OrdinalIgnoreCase)
                                    && (i == 0 || list[i - 1] != "--plugin-check"))
                   .Select(Path.GetFullPath)
                   .ToList();
    }

    private static string? NonEmpty(string? value) => string.IsNullOrWhiteSpace(value) ? null : value;
}

/*
 * Derives every storage location of the app from one root folder and records whether the previous
 * run ended without cleanup. EnsureCreated makes only the root and logs folders. SessionMarker
 * writes a marker on Start and deletes it on End, so a marker found at the next Start means that
 * session never reached End.
 */
namespace ArtistAssistant.Core;

public sealed class AppPaths
{
    public AppPaths(string root, string? pluginFolderOverride = null)
    {
        Root = root;
        // A null, empty or whitespace override falls back to root\plugins; otherwise the plugins
        // folder, and plugins.json with it, may lie outside Root.
        PluginsFolder = string.IsNullOrWhiteSpace(pluginFolderOverride)
            ? Path.Combine(root, "plugins")
            : pluginFolderOverride;
    }

    public static string DefaultRoot => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ArtistAssistant");
    public string Root { get; }
    public string SettingsFile => Path.Combine(Root, "settings.json");
    public string NotificationsFile => Path.Combine(Root, "notifications.json");
    public string PluginsFolder { get; }
    public string PluginsStateFile => Path.Combine(PluginsFolder, "plugins.json");
    public string PluginDataFolder => Path.Combine(Root, "plugin-data");
    public string LogsFolder => Path.Combine(Root, "logs");
    public string StoreFolder => Path.Combine(Root, "store");
    public string SessionLock => Path.Combine(Root, "session.lock");

    public void EnsureCreated()
    {
        Directory.CreateDirectory(Root);
        Directory.CreateDirectory(LogsFolder);
    }
}

public sealed class SessionMarker
{
    public SessionMarker(string path) => Path = path;
    public string Path { get; }
    public bool PreviousSessionEndedBadly { get; private set; }

    public void Start()
    {
        // Checked before writing, since the write below makes the file exist either way.
        PreviousSessionEndedBadly = File.Exists(Path);
        try
        {
            File.WriteAllText(Path, $"{Environment.ProcessId}\n{DateTimeOffset.Now:O}\n");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Best-effort marker; startup diagnostics are non-critical.
        }
    }

    public void End()
    {
        // File.Delete does not throw when the file is already missing.
        try { File.Delete(Path); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Best-effort cleanup.
        }
    }
}

using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace ArtistAssistant.Core.Settings;

/// <summary>One step from <c>FromVersion</c> to <c>FromVersion + 1</c>, applied to the raw JSON object.</summary>
public interface ISettingsMigration
{
    /// <summary>
    /// The step this migration starts from; Load runs only steps with FromVersion from the file's
    /// version up to one below the current version, lowest first.
    /// </summary>
    int FromVersion { get; }

    void Apply(JsonObject settings);
}

public static class SettingsMigrations
{
    /// <summary>Schema 1 → 2: marks the first run as completed.</summary>
    public static IReadOnlyList<ISettingsMigration> All { get; } = [new V1ToV2()];

    private sealed class V1ToV2 : ISettingsMigration
    {
        public int FromVersion => 1;

        /// <summary>
        /// Creates the startup object when it is missing or is not an object, so a file without it
        /// still migrates.
        /// </summary>
        public void Apply(JsonObject settings)
        {
            var startup = settings["startup"] as JsonObject;
            if (startup is null)
            {
                startup = new JsonObject();
                settings["startup"] = startup;
            }
            startup["firstRunCompleted"] = true;
        }
    }
}

public sealed record SettingsLoadResult(
    AppSettings Settings,
    int FileVersion,
    string? BackupPath,
    string? Problem);

public sealed class SettingsStore
{
    private readonly string _file;
    private readonly IReadOnlyList<ISettingsMigration> _migrations;
    private readonly int _currentVersion;
    private readonly ILogger _logger;
    private readonly object _gate = new();

    /// <summary>
    /// Schema 2 is current here; raising it needs a matching step in SettingsMigrations.All, or old
    /// files jump versions without migrating.
    /// </summary>
    public SettingsStore(string file, ILogger<SettingsStore>? logger = null)
        : this(file, SettingsMigrations.All, AppSettings.CurrentSchemaVersion, logger) { }

    internal SettingsStore(
        string file,
        IReadOnlyList<ISettingsMigration> migrations,
        int currentVersion,
        ILogger? logger = null)
    {
        _file = file;
        _migrations = migrations;
        _currentVersion = currentVersion;
        _logger = logger ?? NullLogger.Instance;
    }

    public string FilePath => _file;

    /// <summary>
    /// Never throws for a missing, unreadable or damaged file; the result carries defaults, and
    /// Problem is the read error, "damaged" or "newer".
    /// </summary>
    public SettingsLoadResult Load()
    {
        lock (_gate)
        {
            // A first run has no file: defaults at the current version, and no problem to report.
            if (!File.Exists(_file))
                return new SettingsLoadResult(new(), _currentVersion, null, null);

            string text;
            try { text = File.ReadAllText(_file); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                _logger.LogError(ex, "Can't read settings file {File}; using defaults", _file);
                // Version 0 marks that no version could be read at all.
                return new SettingsLoadResult(new(), 0, null, ex.Message);
            }

            JsonObject? root;
            try
            {
                // Hand-editable: a trailing comma or a comment must not throw the user's preference away.
                root = JsonNode.Parse(text, documentOptions: new JsonDocumentOptions
                {
                    AllowTrailingCommas = true,
                    CommentHandling = JsonCommentHandling.Skip,
                }) as JsonObject;
            }
            catch (JsonException ex)
            {
                // Nothing recoverable: keep the bytes for a bug report, fall back to defaults.
                var backup = Backup("damaged");
                _logger.LogWarning(ex, "Settings file is damaged; backed up to {Backup} and using defaults", backup);
                return new SettingsLoadResult(new(), 0, backup, "damaged");
            }
            // Parse returns null for a literal null or for a valid JSON array or value, since "as
            // JsonObject" drops anything but an object.
            if (root is null)
            {
                // A top-level null is also loss of everything the file held.
                var backup = Backup("damaged");
                return new SettingsLoadResult(new(), 0, backup, "damaged");
            }

            // A missing or non-numeric schemaVersion, or a number that is not an int such as 1.5,
            // counts as schema 1, the schema before versioning.
            int version = root["schemaVersion"]?.GetValueKind() == JsonValueKind.Number
                && root["schemaVersion"]!.AsValue().TryGetValue(out int number)
                ? number
                : 1;
            string? backupPath = null;
            string? backedUpFor = null;

            // A newer file is loaded as far as this version understands it; the backup keeps the
            // fields this version would drop on the next Save.
            if (version > _currentVersion)
            {
                backupPath = Backup($"v{version}");
                backedUpFor = "newer";
                _logger.LogWarning(
                    "Settings schema {Version} is newer than {Current}; backed up to {Backup}",
                    version, _currentVersion, backupPath);
            }
            else if (version < _currentVersion)
            {
                // Migrations may drop settings, so the old bytes are kept before any of them runs.
                backupPath = Backup($"v{version}");
                foreach (var migration in _migrations
                    .Where(m => m.FromVersion >= version && m.FromVersion < _currentVersion)
                    .OrderBy(m => m.FromVersion))
                {
                    migration.Apply(root);
                    // Written after each step so a step can read the version it is moving from.
                    root["schemaVersion"] = migration.FromVersion + 1;
                    _logger.LogInformation(
                        "Migrated settings from schema {From} to {To}",
                        migration.FromVersion, migration.FromVersion + 1);
                }
            }

            // Set before deserializing so the loaded object reports the current schema, including
            // a newer file read at this version.
            root["schemaVersion"] = _currentVersion;
            AppSettings settings;
            try
            {
                settings = root.Deserialize(SettingsJsonContext.Default.AppSettings) ?? new();
            }
            catch (Exception ex) when (ex is JsonException or InvalidOperationException or NotSupportedException)
            {
                // The whole file counts as one loss: defaults to use now, the backup to send in.
                backupPath ??= Backup("damaged");
                _logger.LogWarning(ex,
                    "Settings values are unreadable; backed up to {Backup} and using defaults", backupPath);
                // Reports the file's own version, not 0, since the version was readable even
                // though the values were not.
                return new SettingsLoadResult(new(), version, backupPath, "damaged");
            }
            // Fills nulls and out-of-range enums the JSON may hold, so callers never see a null
            // section.
            Normalize(settings);
            return new SettingsLoadResult(settings, version, backupPath, backedUpFor);
        }
    }

    public void Save(AppSettings settings)
    {
        lock (_gate)
        {
            // A saved file always carries the current schema, even for settings loaded from a
            // newer one.
            settings.SchemaVersion = _currentVersion;
            var json = JsonSerializer.Serialize(settings, SettingsJsonContext.Default.AppSettings);
            Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
            var temp = _file + ".tmp";
            // Writing to a temp file and moving it over keeps the old file whole if the write
            // fails halfway.
            File.WriteAllText(temp, json);
            File.Move(temp, _file, overwrite: true);
        }
    }

    /// <summary>Exports/imports settings without touching the user's saved file.</summary>
    public static string Serialize(AppSettings settings)
        => JsonSerializer.Serialize(settings, SettingsJsonContext.Default.AppSettings);

    /// <summary>
    /// A deep copy by round-trip through JSON, so the copy shares no lists with the source.
    /// </summary>
    public static AppSettings? Clone(AppSettings settings)
        => JsonSerializer.Deserialize(Serialize(settings), SettingsJsonContext.Default.AppSettings);

    private string? Backup(string reason)
    {
        try
        {
            // Named by second, as in "settings.damaged.20240102-030405.json"; two backups for the
            // same reason within one second overwrite each other.
            var name = $"{Path.GetFileNameWithoutExtension(_file)}.{reason}.{DateTime.Now:yyyyMMdd-HHmmss}.json";
            var backup = Path.Combine(Path.GetDirectoryName(_file)!, name);
            File.Copy(_file, backup, overwrite: true);
            return backup;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogError(ex, "Couldn't back up settings file");
            return null;
        }
    }

    private static void Normalize(AppSettings s)
    {
        s.Appearance ??= new();
        s.Notifications ??= new();
        s.Plugins ??= new();
        s.Startup ??= new();
        s.Advanced ??= new();
        s.Window ??= new();
        s.Home ??= new();
        s.Updates ??= new();
        s.Store ??= new();
        s.Store.NotifiedUpdates ??= [];
        s.Store.FinishAfterRestart ??= [];
        s.Upgrade ??= new();
        s.Upgrade.Selected ??= [];
        s.Upgrade.Names ??= [];
        s.Upgrade.Steps ??= [];
        s.Upgrade.Summaries ??= [];
        s.Plugins.DeclinedBundled ??= [];
        s.Plugins.NavOrder ??= [];
        s.Home.WidgetOrder ??= [];
        s.Home.HiddenWidgets ??= [];

        // An empty or blank language falls back to English.
        if (string.IsNullOrWhiteSpace(s.Startup.Language))
            s.Startup.Language = "en";

        var defaults = new AppSettings();
        // Numeric enum values from the file that match no member go back to the defaults of a
        // fresh AppSettings.
        if (!Enum.IsDefined(s.Appearance.Material)) s.Appearance.Material = defaults.Appearance.Material;
        if (!Enum.IsDefined(s.Appearance.Accent)) s.Appearance.Accent = defaults.Appearance.Accent;
        if (!Enum.IsDefined(s.Appearance.Density)) s.Appearance.Density = defaults.Appearance.Density;
        if (!Enum.IsDefined(s.Appearance.Animations)) s.Appearance.Animations = defaults.Appearance.Animations;
        if (!Enum.IsDefined(s.Startup.CloseAction)) s.Startup.CloseAction = defaults.Startup.CloseAction;
        if (!Enum.IsDefined(s.Startup.OpenOn)) s.Startup.OpenOn = defaults.Startup.OpenOn;
    }
}

/// <summary>
/// Upgrade progress, kept in the settings file so a restart or reboot resumes where it stopped.
/// </summary>
public static class UpgradePlan
{
    public static void Begin(
        UpgradeSettings u, IReadOnlyList<(string Id, string Name)> tools, bool? startWithWindows)
    {
        // Restarts the whole plan, clearing earlier step results and summaries.
        u.State = UpgradeState.InProgress;
        u.Selected = [.. tools.Select(t => t.Id)];
        // ToDictionary throws on a duplicate tool id.
        u.Names = tools.ToDictionary(t => t.Id, t => t.Name);
        u.Steps = tools.ToDictionary(t => t.Id, _ => UpgradeToolStep.Queued);
        u.Summaries = [];
        u.StartWithWindows = startWithWindows;
        u.StartWithWindowsDone = false;
        u.Remove5 = UpgradeRemoveStep.Queued;
    }

    /// <summary>
    /// A restart (an update, a plugin install, a reboot) must never look like it forgot the
    /// user's ticks. Imported is the one terminal tool state; everything else runs again.
    /// </summary>
    public static void Resume(UpgradeSettings u)
    {
        // Importing also goes back to Queued: a tool cut off mid-import runs again from the start.
        foreach (var id in u.Selected)
            if (Step(u, id) != UpgradeToolStep.Imported) u.Steps[id] = UpgradeToolStep.Queued;
        // Holding back is automatic, so it releases itself; clean removal is the user's own doing.
        if (u.Remove5 == UpgradeRemoveStep.Held) u.Remove5 = UpgradeRemoveStep.Queued;
    }

    /// <summary>Queues a tool again and releases a held removal.</summary>
    public static void Retry(UpgradeSettings u, string id)
    {
        // Does nothing to a removal that already ran or that the user chose.
        u.Steps[id] = UpgradeToolStep.Queued;
        if (u.Remove5 == UpgradeRemoveStep.Held) u.Remove5 = UpgradeRemoveStep.Queued;
    }

    /// <summary>
    /// An id with no recorded step counts as Queued, so it runs.
    /// </summary>
    public static UpgradeToolStep Step(UpgradeSettings u, string id)
        => u.Steps.GetValueOrDefault(id, UpgradeToolStep.Queued);

    /// <summary>The next tool to run, or null when all of them are past the run stage.</summary>
    public static string? NextTool(UpgradeSettings u)
        => u.Selected.FirstOrDefault(id => Step(u, id) is UpgradeToolStep.Queued or UpgradeToolStep.Importing);

    public static int Ready(UpgradeSettings u)
        => u.Selected.Count(id => Step(u, id) == UpgradeToolStep.Imported);

    public static int Failed(UpgradeSettings u)
        => u.Selected.Count(id => Step(u, id) == UpgradeToolStep.Failed);

    public static bool ToolsFinished(UpgradeSettings u) => NextTool(u) is null;

    public static bool StartupPending(UpgradeSettings u) => u.StartWithWindows == true && !u.StartWithWindowsDone;

    /// <summary>
    /// Removal is held while any selected tool failed; a hold releases itself on a retry.
    /// </summary>
    public static UpgradeRemoveStep RemoveDecision(UpgradeSettings u)
        => Failed(u) > 0 ? UpgradeRemoveStep.Held : UpgradeRemoveStep.Queued;

    /// <summary>
    /// Removal counts as done once it left Queued, including when it is Held.
    /// </summary>
    public static bool Finished(UpgradeSettings u)
        => ToolsFinished(u) && !StartupPending(u) && u.Remove5 != UpgradeRemoveStep.Queued;

    /// <summary>Rough progress in percent.</summary>
    public static int Percent(UpgradeSettings u)
    {
        // Tools, the optional startup step, and the removal step. Example: 3 tools and startup on
        // gives total 5; 2 imported and startup done give done 3, so 60.
        int total = u.Selected.Count + (u.StartWithWindows == true ? 1 : 0) + 1;
        // Failed tools count as done because they leave the run stage.
        int done = Ready(u) + Failed(u)
            + (u.StartWithWindows == true && u.StartWithWindowsDone ? 1 : 0)
            + (u.Remove5 != UpgradeRemoveStep.Queued ? 1 : 0);
        return (int)Math.Round(100.0 * done / total);
    }
}

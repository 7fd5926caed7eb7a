using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Settings;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.Core.Backup;

/// <summary>Making a backup and reading one: one compressed file holding the app's settings and every plugin's own data.</summary>
public static class BackupArchive
{
    public const string Extension = ".aabackup";
    private const int Format = 1;

    private const string ManifestEntry = "backup.json";
    private const string SettingsEntry = "settings.json";
    private const string PluginDataPrefix = "plugin-data/";

    /// <summary>Where the restore that's waiting for a restart is kept.</summary>
    public static string PendingRestoreFolder(AppPaths paths) => Path.Combine(paths.Root, "pending-restore");

    /// <summary>Writes a backup of the settings and all plugin data.
    /// Plugin files are read even while a plugin has them open;
    /// a file that can't be read is skipped.</summary>
    public static void Export(AppPaths paths, AppSettings settings, string destination, string appVersion, ILogger logger = null!)
    {
        logger ??= Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
        // Writing to a side file means a failed export never replaces an existing backup.
        var temp = destination + ".tmp";
        try
        {
            // The zip must be disposed before the move, or its central directory isn't written.
            using (var output = new FileStream(temp, FileMode.Create, FileAccess.Write))
            using (var zip = new ZipArchive(output, ZipArchiveMode.Create))
            {
                WriteText(zip, ManifestEntry, JsonSerializer.Serialize(new BackupManifest(Format, appVersion, DateTimeOffset.Now), BackupJsonContext.Default.BackupManifest));

                WriteText(zip, SettingsEntry, SettingsStore.Serialize(settings));

                if (Directory.Exists(paths.PluginDataFolder))
                {
                    foreach (var file in Directory.EnumerateFiles(paths.PluginDataFolder, "*", SearchOption.AllDirectories))
                    {
                        var relative = Path.GetRelativePath(paths.PluginDataFolder, file).Replace('\\', '/');
                        if (relative.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase))
                        {
                            continue; // Half-written atomic-write scraps: never worth backing up or restoring.
                        }

                        try
                        {
                            using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                            using var target = zip.CreateEntry(PluginDataPrefix + relative, CompressionLevel.Optimal).Open();
                            source.CopyTo(target);
                        }
                        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                        {
                            // One file not being readable shouldn't cost the rest of the backup.
                            logger.LogWarning(ex, "Backup: skipped {File}", file);
                        }
                    }
                }
            }

            File.Move(temp, destination, overwrite: true);
        }
        finally
        {
            // After a successful move this file is gone; it only remains when writing failed.
            if (File.Exists(temp))
            {
                File.Delete(temp);
            }
        }
    }

    /// <summary>The app's settings, and which plugins the backup holds data for:
    /// for the file information in Settings.</summary>
    public static BackupContents? Read(string file)
    {
        try
        {
            using var zip = ZipFile.OpenRead(file);
            var manifestEntry = zip.GetEntry(ManifestEntry) ?? throw new BackupException(BackupProblem.NotABackup, "No backup.json");
            using var reader = new StreamReader(manifestEntry.Open());
            var manifest = JsonSerializer.Deserialize(reader.ReadToEnd(), BackupJsonContext.Default.BackupManifest)
                ?? throw new BackupException(BackupProblem.NotABackup, "Empty backup.json");
            if (manifest.Format != Format)
            {
                throw new BackupException(BackupProblem.NotABackup, $"Unknown backup format {manifest.Format}");
            }

            var settingsEntry = zip.GetEntry(SettingsEntry) ?? throw new BackupException(BackupProblem.Damaged, "No settings.json");
            // Settings are loaded from a real file, so the entry is extracted to a throwaway
            // folder removed afterwards.
            var directory = Directory.CreateTempSubdirectory("aa-backup-");
            try
            {
                var inspected = Path.Combine(directory.FullName, SettingsEntry);
                settingsEntry.ExtractToFile(inspected);
                var read = new SettingsStore(inspected).Load();
                if (read.Problem == "damaged")
                {
                    throw new BackupException(BackupProblem.Damaged, "settings.json is damaged");
                }

                // The first path segment below plugin-data/ is the plugin's folder, compared
                // case-insensitively.
                var plugins = PluginDataEntries(zip).Select(e => e.Path.Split('/')[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                return new BackupContents(read.Settings, plugins, manifest.Created, manifest.AppVersion);
            }
            finally
            {
                directory.Delete(true);
            }
        }
        catch (Exception ex) when (ex is InvalidDataException or JsonException)
        {
            // Corrupt zip data or JSON is reported as not a backup rather than as damaged.
            throw new BackupException(BackupProblem.NotABackup, "Not a backup file", ex);
        }
    }

    /// <summary>Unpacks the backup's plugin data into the restore that's waiting;
    /// the files are only moved into the data folder by <see cref="ApplyPendingRestore"/>.</summary>
    /// <returns>false when the backup holds no plugin data.</returns>
    public static bool StagePluginData(string file, AppPaths paths)
    {
        var folder = Path.Combine(PendingRestoreFolder(paths), "plugin-data");
        // Clearing the earlier staging keeps plugins from a previous restore out of this one.
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }

        using var zip = ZipFile.OpenRead(file);
        // Listing everything first means an unsafe path throws before any file is written.
        var entries = PluginDataEntries(zip).ToList();
        if (entries.Count == 0)
        {
            return false;
        }

        foreach (var (entry, path) in entries)
        {
            var target = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            entry.ExtractToFile(target, overwrite: true);
        }

        return true;
    }

    /// <summary>Applies a waiting restore: each staged plugin's folder replaces its current data folder.</summary>
    public static void ApplyPendingRestore(AppPaths paths, ILogger logger = null!)
    {
        logger ??= Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
        var pending = PendingRestoreFolder(paths);
        var stagedData = Path.Combine(pending, "plugin-data");
        // No pending folder means no restore is waiting, so a normal start does nothing.
        if (!Directory.Exists(pending))
        {
            return;
        }

        try
        {
            if (Directory.Exists(stagedData))
            {
                Directory.CreateDirectory(paths.PluginDataFolder);
                foreach (var plugin in Directory.EnumerateDirectories(stagedData))
                {
                    var target = Path.Combine(paths.PluginDataFolder, Path.GetFileName(plugin));
                    if (Directory.Exists(target))
                    {
                        // The restored plugin's data replaces its folder wholesale; plugins
                        // missing from the backup keep theirs.
                        Directory.Delete(target, true);
                    }

                    Directory.Move(plugin, target);
                    logger.LogInformation("Backup: restored plugin data {Plugin}", Path.GetFileName(plugin));
                }
            }

            // Removed only once every plugin is moved; a failure above leaves it for the next
            // start to retry.
            Directory.Delete(pending, true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Keeping the folder means the next start tries again.
            logger.LogError(ex, "Backup: couldn't restore plugin data; will try again on the next start");
        }
    }

    /// <summary>The plugin-data entries, each with its path below plugin-data/.
    /// A file directly inside plugin-data/, or a path that isn't safe, marks the backup as damaged.</summary>
    private static IEnumerable<(ZipArchiveEntry Entry, string Path)> PluginDataEntries(ZipArchive zip)
    {
        foreach (var entry in zip.Entries)
        {
            var full = entry.FullName.Replace('\\', '/');
            // Folder entries, which end in a slash, and anything outside plugin-data/ are skipped.
            if (!full.StartsWith(PluginDataPrefix, StringComparison.OrdinalIgnoreCase) || full.EndsWith('/'))
            {
                continue;
            }

            var relative = full[PluginDataPrefix.Length..];
            // Requiring a slash means each file sits inside a plugin's folder, which
            // ApplyPendingRestore moves as a unit.
            if (!PluginPackageReader.IsSafeRelativePath(relative) || !relative.Contains('/'))
            {
                throw new BackupException(BackupProblem.Damaged, "Unsafe path in the backup: " + full);
            }

            yield return (entry, relative);
        }
    }

    private static void WriteText(ZipArchive zip, string name, string text)
    {
        using var writer = new StreamWriter(zip.CreateEntry(name, CompressionLevel.Optimal).Open());
        writer.Write(text);
    }
}

public sealed class BackupException(BackupProblem problem, string message, Exception? inner = null) : Exception(message, inner)
{
    public BackupProblem Problem { get; } = problem;
}

/// <summary>What a backup file holds, for the file information in Settings: its settings, the plugins it has data for, and when and by which version it was made.</summary>
public sealed record BackupContents(AppSettings Settings, IReadOnlyList<string> PluginIds, DateTimeOffset Created, string AppVersion);

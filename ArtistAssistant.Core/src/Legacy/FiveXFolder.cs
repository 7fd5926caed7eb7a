using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace ArtistAssistant.Core.Legacy;

public static class FiveXFolder
{
    /// <summary>An Artist Assistant 5 folder to use when the data folder isn't the default one,
    /// such as a developer's own folder while testing.</summary>
    public const string TestFolderVariable = "AA_FIVEX_DOCUMENTS";

    /// <summary>Where Artist Assistant 5 keeps its folder, by default.</summary>
    public static string RealFolder
    {
        get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Artist Assistant");
    }

    /// <summary>The folder belonging with this data folder:
    /// the real one for the default data folder, else the test one.
    /// Nothing when that folder isn't there.</summary>
    public static string? For(string dataRoot)
    {
        // Trailing separators are trimmed so "C:\Data\" and "C:\Data" compare equal.
        var defaultRoot = Path.GetFullPath(AppPaths.DefaultRoot).TrimEnd(Path.DirectorySeparatorChar);
        var folder = string.Equals(Path.GetFullPath(dataRoot).TrimEnd(Path.DirectorySeparatorChar), defaultRoot, StringComparison.OrdinalIgnoreCase)
            ? RealFolder
            : Environment.GetEnvironmentVariable(TestFolderVariable);
        // An unset variable gives null here, so a non-default data folder without it finds
        // nothing.
        return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? null : folder;
    }

    /// <summary>The full path of <paramref name="relativePath"/> within <paramref name="folder"/>:
    /// these paths came from Artist Assistant 5's files,
    /// so nothing at all is returned for a path outside that folder:
    /// not absolute, and not reaching outside it with ".."</summary>
    public static string? Resolve(string folder, string relativePath)
    {
        if (string.IsNullOrWhiteSpace(relativePath) || Path.IsPathRooted(relativePath))
        {
            return null;
        }

        // The separator is appended so a sibling like "Artist Assistant Old" can't pass the prefix
        // test.
        var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        // Full-path normalising resolves "..", so the prefix check sees where the path really
        // lands.
        var full = Path.GetFullPath(Path.Combine(root, relativePath.Replace('/', Path.DirectorySeparatorChar)));
        return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full : null;
    }

    /// <summary>Copy a file, or a whole folder, even one Artist Assistant 5 has open for writing:
    /// a file it's holding open is read without interrupting it.
    /// A file is published only once it's complete,
    /// and is never left half-copied.</summary>
    /// <returns>false when there was nothing there.</returns>
    public static bool Copy(string source, string destination)
    {
        if (File.Exists(source))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
            // Sharing read, write and delete lets the copy open a file Artist Assistant 5 is still
            // writing.
            using (var read = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var write = new FileStream(destination + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None))
            {
                read.CopyTo(write);
            }

            // The temporary file is moved into place only after the stream is closed, so the
            // destination is either absent or whole.
            File.Move(destination + ".tmp", destination, overwrite: true);
            // Keeping the source's write time lets later checks compare ages against the original.
            File.SetLastWriteTimeUtc(destination, File.GetLastWriteTimeUtc(source));
            return true;
        }

        if (!Directory.Exists(source))
        {
            return false;
        }

        Directory.CreateDirectory(destination);
        foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
        {
            Copy(file, Path.Combine(destination, Path.GetRelativePath(source, file)));
        }

        // Files come first; this pass then adds empty folders, which the file pass never creates.
        foreach (var folder in Directory.EnumerateDirectories(source, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.Combine(destination, Path.GetRelativePath(source, folder)));
        }

        return true;
    }
}

/// <summary>What Artist Assistant 5 left behind: whether it was set to run at startup,
/// plus the names of the tools whose data was found.</summary>
public sealed record FiveXScan(bool RunAtStartup, IReadOnlyList<string> Tools)
{
    public static readonly FiveXScan Nothing = new(false, Array.Empty<string>());
}

/// <summary>The tools Artist Assistant 5 could be found to have kept data for.</summary>
public static class FiveXTools
{
    /// <summary>Each tool, with the paths inside the Artist Assistant 5 folder
    /// whose presence shows it was used.</summary>
    public static readonly IReadOnlyList<(string Name, string[] Entries)> Known =
    [
        ("WorkTracker", ["WorkTracker/tracker_data.json"]),
        ("Moodboard", ["Plugins/moodboard", "PluginData/moodboard"]),
        ("Patreon Dashboard", ["Plugins/patreon", "PluginData/patreon", "Patreon Dashboard"]),
        ("Presence Studio", ["Plugins/presence", "PluginData/presence", "Presence Studio"]),
        ("Almanac", ["Plugins/almanac", "PluginData/almanac"]),
    ];

    /// <returns><see cref="FiveXScan.Nothing"/> when the folder isn't there;
    /// otherwise the startup setting and the tools found.</returns>
    public static FiveXScan Scan(string? fiveXFolder, string tempFolder)
    {
        if (fiveXFolder == null || !Directory.Exists(fiveXFolder))
        {
            return FiveXScan.Nothing;
        }
        // A tool counts as found when any one of its entries exists, as a file or a folder.
        var found = Known.Where(t => t.Entries.Any(e =>
        {
            var path = FiveXFolder.Resolve(fiveXFolder, e);
            return path != null && (File.Exists(path) || Directory.Exists(path));
        })).Select(t => t.Name).ToList();
        return new FiveXScan(ReadRunAtStartup(fiveXFolder, tempFolder), found);
    }

    /// <summary>Whether Artist Assistant 5 was set to run with Windows,
    /// read from a copy of its app settings.</summary>
    private static bool ReadRunAtStartup(string fiveXFolder, string tempFolder)
    {
        try
        {
            using var file = LegacyCopy.OpenCopy(fiveXFolder, "app_settings.json", tempFolder);
            if (file == null)
            {
                return false;
            }

            using var document = JsonDocument.Parse(file);
            // Only a JSON true counts; a string "true" or a missing property read as false.
            return document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("RunAtStartup", out var value)
                && value.ValueKind == JsonValueKind.True;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // Unreadable or malformed settings mean "not set to run at startup" rather than a
            // failed scan.
            return false;
        }
    }
}

public static class LegacyCopy
{
    /// <summary>Copy the given paths from the Artist Assistant 5 folder into a fresh copy folder,
    /// keeping their layout, and clear read-only attributes on the copies.</summary>
    /// <returns>The number of paths copied.</returns>
    public static int CopyPaths(string fiveXFolder, IEnumerable<string> relativePaths, string copyFolder)
    {
        // Starting from an empty folder keeps leftovers from an earlier copy out of this one.
        Delete(copyFolder);
        Directory.CreateDirectory(copyFolder);
        var copied = 0;
        foreach (var relative in relativePaths)
        {
            // A single bad path stops the whole copy; paths already copied stay in the copy
            // folder.
            var source = FiveXFolder.Resolve(fiveXFolder, relative) ?? throw new ArgumentException($"\"{relative}\" isn't a path inside the Artist Assistant 5 folder.", nameof(relativePaths));
            // The source already passed Resolve inside the legacy folder, so its relative path
            // resolves inside the copy folder too.
            var destination = FiveXFolder.Resolve(copyFolder, Path.GetRelativePath(fiveXFolder, source))!;
            if (FiveXFolder.Copy(source, destination))
            {
                copied++;
            }
        }

        // Read-only attributes carried over from the legacy files would block later writes and
        // deletion.
        foreach (var file in Directory.EnumerateFiles(copyFolder, "*", SearchOption.AllDirectories))
        {
            var attributes = File.GetAttributes(file);
            if (attributes.HasFlag(FileAttributes.ReadOnly))
            {
                File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
            }
        }

        return copied;
    }

    /// <summary>Open a copy of a legacy file:
    /// read, whatever Artist Assistant 5 is doing with it,
    /// and removed once the stream is closed.</summary>
    public static Stream? OpenCopy(string fiveXFolder, string relativePath, string tempFolder)
    {
        var source = FiveXFolder.Resolve(fiveXFolder, relativePath);
        if (source == null || !File.Exists(source))
        {
            return null;
        }

        Directory.CreateDirectory(tempFolder);
        // A random name keeps concurrent readers of the same file from colliding; the extension is
        // kept.
        var copy = Path.Combine(tempFolder, $"{Guid.NewGuid():N}{Path.GetExtension(source)}");
        FiveXFolder.Copy(source, copy);
        File.SetAttributes(copy, FileAttributes.Normal);
        // DeleteOnClose removes the temporary copy when the caller disposes the stream.
        return new FileStream(copy, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
    }

    /// <summary>Remove a folder of copies, read-only attributes and all.</summary>
    public static void Delete(string folder)
    {
        if (!Directory.Exists(folder))
        {
            return;
        }

        foreach (var file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
        {
            // Directory.Delete fails on read-only files, so every attribute is cleared first.
            File.SetAttributes(file, FileAttributes.Normal);
        }

        Directory.Delete(folder, true);
    }
}

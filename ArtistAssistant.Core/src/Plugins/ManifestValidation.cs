/*
 * Parses and checks a plugin's manifest.json, turning every failure into a ManifestException that
 * carries a ManifestProblem category next to a readable message. Parse deserializes through the
 * source-generated PluginJsonContext and then runs Validate. Validate also normalizes the manifest
 * in place: a null entry or null lists become empty, the entry path gets forward slashes, and
 * duplicate permissions are dropped. The checks run in a fixed order, so the first rule that fails
 * decides which problem is reported.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// A manifest that can't be trusted — doesn't parse, misses a field or has an invalid one.
/// </summary>
public sealed class ManifestException(ManifestProblem problem, string message) : Exception(message)
{
    /// <summary>
    /// Lets callers branch on the kind of failure without reading the message text.
    /// </summary>
    public ManifestProblem Problem { get; } = problem;
}

public static partial class ManifestReader
{
    // Reverse-DNS: lower-case alphanumerics, dots, hyphen
    [GeneratedRegex("^[a-z0-9]+(\\.[a-z0-9][a-z0-9-]*)+$")]
    private static partial Regex IdPattern();

    /// <summary>
    /// Dot-separated identifiers of ASCII letters, digits and underscores, none starting with a
    /// digit: "MyPlugin.Plugin" matches, while "My-Plugin" or "1Plugin" don't.
    /// </summary>
    [GeneratedRegex("^[A-Za-z_][A-Za-z0-9_]*(\\.[A-Za-z_][A-Za-z0-9_]*)*$")]
    private static partial Regex TypeNamePattern();

    public static PluginManifest Parse(string json)
    {
        PluginManifest manifest;
        try
        {
            // A JSON document that is just null deserializes to null and is reported as an empty
            // manifest.
            manifest = JsonSerializer.Deserialize(json, PluginJsonContext.Default.PluginManifest)
                    ?? throw new ManifestException(ManifestProblem.Unreadable, "manifest.json is empty.");
        }
        catch (JsonException ex)
        {
            throw new ManifestException(ManifestProblem.Unreadable, "manifest.json isn't valid JSON: " + ex.Message);
        }

        Validate(manifest);
        return manifest;
    }

    public static void Validate(PluginManifest m)
    {
        // Filled in before the Require calls, so a manifest with "entry": null reports the missing
        // field instead of throwing a NullReferenceException on m.Entry.Assembly.
        m.Entry ??= new();
        m.Permissions ??= [];
        m.Dependencies ??= [];

        Require(m.Id, "id");
        Require(m.Name, "name");
        Require(m.Version, "version");
        Require(m.Author, "author");
        Require(m.SdkVersion, "sdkVersion");
        Require(m.Entry.Assembly, "entry.assembly");
        Require(m.Entry.Type, "entry.type");

        // The pattern needs at least one dot, so "myplugin" fails while "com.example.my-plugin"
        // passes; hyphens are allowed only after the first segment. Ids over 100 characters are
        // refused too.
        if (!IdPattern().IsMatch(m.Id) || m.Id.Length > 100)
        {
            throw new ManifestException(ManifestProblem.InvalidId,
                    $"id '{m.Id}' must be reverse-DNS in lower case, e.g. com.example.myplugin.");
        }

        if (!SemVersion.TryParse(m.Version, out _))
        {
            throw new ManifestException(ManifestProblem.InvalidVersion, $"version '{m.Version}' must be MAJOR.MINOR.PATCH.");
        }

        if (!SdkCompatibility.TryParse(m.SdkVersion, out _, out _))
        {
            throw new ManifestException(ManifestProblem.InvalidSdkVersion,
                    $"sdkVersion '{m.SdkVersion}' must be MAJOR.MINOR, e.g. 1.0.");
        }

        // Backslashes are turned into slashes first, so "lib\Foo.dll" passes. Exactly one slash
        // means the file sits directly in lib: "lib/sub/Foo.dll" has two and fails, and any ".."
        // is refused outright.
        var assembly = m.Entry.Assembly.Replace('\\', '/');
        if (!assembly.StartsWith("lib/", StringComparison.OrdinalIgnoreCase)
            || !assembly.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
            || assembly.Contains("..", StringComparison.Ordinal)
            || assembly.Count(c => c == '/') != 1)
        {
            throw new ManifestException(ManifestProblem.InvalidEntry,
                    $"entry.assembly '{m.Entry.Assembly}' must be a .dll directly inside lib/.");
        }
        // Stored back so EntryAssemblyPath and EntryAssemblyName later see forward slashes only.
        m.Entry.Assembly = assembly;

        if (!TypeNamePattern().IsMatch(m.Entry.Type))
        {
            throw new ManifestException(ManifestProblem.InvalidEntry, $"entry.type '{m.Entry.Type}' isn't a type name.");
        }

        // Naming a key this host doesn't know means the plugin was built against a
        // newer host. Refuse it rather than granting quietly.
        foreach (var permission in m.Permissions)
        {
            // Matched exactly and case-sensitively, so "Network" counts as unknown.
            if (!PluginPermissions.Known.Contains(permission))
            {
                throw new ManifestException(ManifestProblem.UnknownPermission,
                        $"Unknown permission '{permission}'. Known: {string.Join(", ", PluginPermissions.Known)}.");
            }
        }

        // Done after the unknown-key check; Distinct keeps the first occurrence of each key in its
        // original order.
        m.Permissions = m.Permissions.Distinct().ToList();

        foreach (var dependency in m.Dependencies)
        {
            // TryGetMinimum strips only a leading ">=", so "2.0.0", ">=2.0.0" and ">= 2.0.0" all
            // reach SemVersion.TryParse as "2.0.0".
            if (dependency is null || string.IsNullOrWhiteSpace(dependency.Id)
                || !IdPattern().IsMatch(dependency.Id) || !dependency.TryGetMinimum(out _))
            {
                throw new ManifestException(ManifestProblem.InvalidDependency,
                        "Each dependency needs an id and a version like \">=2.0.0\".");
            }
            // Ids are already lower case by the pattern, so an exact comparison is enough to catch
            // self-dependency.
            if (dependency.Id == m.Id)
            {
                throw new ManifestException(ManifestProblem.InvalidDependency, "A plugin can't depend on itself.");
            }
        }
    }

    private static void Require(string value, string field)
    {
        // Null and whitespace-only values both count as missing.
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ManifestException(ManifestProblem.MissingField, $"manifest.json is missing \"{field}\".");
        }
    }
}

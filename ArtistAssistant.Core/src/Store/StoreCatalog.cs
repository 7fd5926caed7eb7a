using System.Text.Json;
using System.Text.RegularExpressions;
using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Store;

/// <summary>
/// The catalog: a list of plugins someone registered as ok for the app to offer for download.
/// </summary>
public sealed record StoreCatalog(int SchemaVersion, DateTimeOffset UpdatedAt, IReadOnlyList<StoreEntry> Plugins);

/// <summary>A malformed catalog.</summary>
public sealed class StoreCatalogException : Exception
{
    /// <param name="message">What was wrong.</param>
    public StoreCatalogException(string message) : base(message) { }
}

/// <summary>Reads <c>catalog.json</c>.</summary>
public static partial class StoreCatalogParser
{
    /// <summary>The only schema version this build understands.</summary>
    public const int CurrentSchemaVersion = 1;

    /// <summary>How many screenshots are shown - a gallery, not a slideshow.</summary>
    public const int MaxScreenshots = 3;

    // A plugin id is what its code says it is - the store has nothing of its own to number it with.
    [GeneratedRegex(@"^[a-z0-9]+(\.[a-z0-9-]+)+$")]
    private static partial Regex IdPattern();

    // The archive's checksum, as sha256 prints it.
    [GeneratedRegex(@"^[0-9a-fA-F]{64}$")]
    private static partial Regex Sha256Pattern();

    /// <summary>Parses the catalog.</summary>
    /// <param name="json">The file, as text.</param>
    /// <param name="baseUrl">What a relative link in it - a screenshot, the archive - is relative to.</param>
    /// <param name="problems">Entries that could not be read, each in words a person can act on.</param>
    /// <exception cref="StoreCatalogException">The catalog itself is malformed.</exception>
    public static StoreCatalog Parse(string json, Uri? baseUrl, out IReadOnlyList<string> problems)
    {
        var problemList = new List<string>();
        problems = problemList;

        JsonDocument document;
        try
        {
            // Trailing commas and comments are tolerated, so a hand-edited catalog still parses.
            document = JsonDocument.Parse(json, new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            });
        }
        catch (JsonException e)
        {
            throw new StoreCatalogException("catalog.json isn't valid JSON: " + e.Message);
        }

        using (document)
        {
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
                throw new StoreCatalogException("catalog.json isn't an object.");

            // A schemaVersion that is absent, not a whole number, beyond int range or below 1
            // makes the whole catalog unreadable, unlike a bad entry, which is only reported.
            if (!root.TryGetProperty("schemaVersion", out var versionElement)
                || !versionElement.TryGetInt32(out var schemaVersion)
                || schemaVersion < 1)
                throw new StoreCatalogException("catalog.json has no valid schemaVersion.");

            // A missing or unreadable updatedAt does not reject the catalog;
            // DateTimeOffset.MinValue stands for "unknown".
            var updatedAt = root.TryGetProperty("updatedAt", out var updated)
                            && updated.ValueKind == JsonValueKind.String
                            && updated.TryGetDateTimeOffset(out var parsedUpdated)
                ? parsedUpdated
                : DateTimeOffset.MinValue;

            var entries = new List<StoreEntry>();

            // A catalog speaking a version from the future is not something to half-read and
            // half-trust: it may well over- or under-report what plugins exist. Nothing of it
            // is offered, rather than guessing.
            if (schemaVersion > CurrentSchemaVersion)
                return new StoreCatalog(schemaVersion, updatedAt, entries);

            // Entries are kept in catalog order; a later entry whose id is already kept is
            // reported, never merged, so the first occurrence always wins.
            if (root.TryGetProperty("plugins", out var plugins) && plugins.ValueKind == JsonValueKind.Array)
            {
                // The index counts every array element, including rejected ones, so a reported
                // position matches the element's place in the file.
                var index = 0;
                foreach (var element in plugins.EnumerateArray())
                {
                    var entry = ReadEntry(element, baseUrl, out var problem);
                    if (entry is null)
                    {
                        problemList.Add($"plugins[{index}]: {problem}");
                    }
                    else if (entries.Any(e => e.Id == entry.Id))
                    {
                        problemList.Add($"plugins[{index}]: {entry.Id} is listed twice");
                    }
                    else
                    {
                        entries.Add(entry);
                    }

                    index++;
                }
            }

            return new StoreCatalog(schemaVersion, updatedAt, entries);
        }
    }

    /// <summary>
    /// On success problem stays empty; on failure it begins with the id once the id is known, so
    /// the message names the entry.
    /// </summary>
    private static StoreEntry? ReadEntry(JsonElement element, Uri? baseUrl, out string problem)
    {
        problem = "";
        if (element.ValueKind != JsonValueKind.Object)
            return Fail("not an object", out problem);

        var id = Str(element, "id");
        // A missing id is reported as bad id '' because the null concatenates as empty.
        if (id is null || !IdPattern().IsMatch(id))
            return Fail("bad id '" + id + "'", out problem);

        var name = Str(element, "name");
        var publisher = Str(element, "publisher");
        var summary = Str(element, "summary");
        if (name is null || publisher is null || summary is null)
            return Fail(id + ": name, publisher and summary are required", out problem);

        if (!SemVersion.TryParse(Str(element, "version"), out var version))
            return Fail(id + ": bad version", out problem);

        // An entry that names no minAppVersion is treated as needing 6.0.0; a value that is
        // present but unreadable rejects the entry rather than falling back.
        var minAppVersion = SemVersion.Parse("6.0.0");
        var minText = Str(element, "minAppVersion");
        if (minText is not null && !SemVersion.TryParse(minText, out minAppVersion))
            return Fail(id + ": bad minAppVersion", out problem);

        if (!element.TryGetProperty("download", out var download) || download.ValueKind != JsonValueKind.Object)
            return Fail(id + ": no download", out problem);

        var url = Url(Str(download, "url"), baseUrl);
        var sha256 = Str(download, "sha256");
        // The size must be a positive whole number fitting in a long, so a zero, negative,
        // fractional or quoted size rejects the entry.
        if (url is null || !download.TryGetProperty("size", out var sizeElement)
            || !sizeElement.TryGetInt64(out var size) || size <= 0 || sha256 is null
            || !Sha256Pattern().IsMatch(sha256))
            return Fail(id + ": download needs url, size and sha256", out problem);

        // Screenshot links that fail to resolve are dropped before the limit is applied, so three
        // usable ones are kept when more are listed.
        var screenshots = Strings(element, "screenshots").Select(x => Url(x, baseUrl))
            .OfType<Uri>().Take(MaxScreenshots).ToList();

        // "legacy5" is an older name for the permission the app calls "legacyData"; a catalog
        // entry written either way means the same thing.
        var permissions = Strings(element, "permissions")
                          .Select(p => p == "legacy5" ? "legacyData" : p)
                          .Distinct()
                          .ToList();

        return new StoreEntry(
            id, name, publisher, version, minAppVersion,
            summary, Strings(element, "description"), Strings(element, "whatsNew"),
            Url(Str(element, "icon"), baseUrl), screenshots,
            permissions, url, size, sha256.ToLowerInvariant(), Str(element, "replaces5x"));
    }

    private static StoreEntry? Fail(string why, out string problem)
    {
        problem = why;
        return null;
    }

    // A missing or blank string is a missing string; the readers below return null rather than ""
    // so that the one who wrote a required field is the one who learns about it.
    private static string? Str(JsonElement element, string name)
    {
        return element.TryGetProperty(name, out var e) && e.ValueKind == JsonValueKind.String
               && e.GetString() is { } value && value.Trim().Length > 0
            ? value.Trim()
            : null;
    }

    private static IReadOnlyList<string> Strings(JsonElement element, string name)
    {
        if (!element.TryGetProperty(name, out var e) || e.ValueKind != JsonValueKind.Array)
            return [];

        // Non-string items are skipped and strings are trimmed, so ["a", 3, "  "] yields just
        // ["a"].
        return [.. e.EnumerateArray()
                    .Where(x => x.ValueKind == JsonValueKind.String)
                    .Select(x => x.GetString()!.Trim())
                    .Where(x => x.Length > 0)];
    }

    // A catalog entry is data, not enough to walk anywhere: a web address, a file, is accepted;
    // anything else that has a scheme is not - no javascript:, no custom scheme someone's system
    // has bound to a shell action - and every relative address is resolved against the
    // catalog's own address.
    private static Uri? Url(string? text, Uri? baseUrl)
    {
        if (text is null)
            return null;

        if (Uri.TryCreate(text, UriKind.Absolute, out var absolute))
            return absolute.Scheme is "https" or "http" or "file" ? absolute : null;

        // A relative link with no base address to resolve it against is dropped, and a resolved
        // link is returned without the scheme check that absolute text gets, so its scheme follows
        // the base.
        return baseUrl is not null && Uri.TryCreate(baseUrl, text, out var resolved) ? resolved : null;
    }
}

/// <summary>How a fetch of the catalog came out.</summary>
/// <param name="Outcome">What happened.</param>
/// <param name="Catalog">What was read; the previous one, if the fetch failed; null if there has never been one.</param>
/// <param name="FetchedAt">When the current outcome was reached; null if never.</param>
public sealed record CatalogResult(
    CatalogOutcome Outcome, StoreCatalog? Catalog = null, DateTimeOffset? FetchedAt = null)
{
    /// <summary>Whether there is anything to show.</summary>
    public bool HasPlugins => Catalog?.Plugins is { Count: > 0 };
}

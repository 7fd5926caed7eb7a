/*
 * Fetches a plugin store catalog from an http, https or file address, keeps a copy on disk with
 * its fetch time and source URL, and sorts each failure into offline, not responding or no store.
 * GetCatalogAsync returns the saved copy while it is under an hour old. Otherwise it downloads
 * through DownloadTextAsync, which turns simulated, file, network and HTTP failures into a private
 * exception carrying a kind. GetCatalogAsync maps that kind to an outcome and falls back to the
 * saved copy when there is one. A parsed download is saved by WriteCache, and ReadCache accepts it
 * later only while the meta file names the same URL. Images are downloaded once into a folder,
 * named by a hash of their URL.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace ArtistAssistant.Core.Store;

public sealed class StoreClient
{
    /// <summary>
    /// Unless forceRefresh is set, a saved catalog younger than this is returned without a request:
    /// saved at 10:00 and asked for at 10:59 gives Fresh from disk, while at 11:00 it downloads
    /// again.
    /// </summary>
    public static readonly TimeSpan MaxAge = TimeSpan.FromHours(1);
    /// <summary>
    /// This covers the whole HttpClient request, so a timeout arrives as TaskCanceledException
    /// while the caller's token is not cancelled, which DownloadTextAsync reports as NotResponding.
    /// </summary>
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private static readonly JsonSerializerOptions Json = new() { WriteIndented = true };

    private readonly Uri? _catalogUrl;
    private readonly string _folder;
    private readonly HttpClient _http;
    private readonly ILogger _logger;
    /// <summary>
    /// Both delegates exist so tests can control network presence and the clock; the defaults ask
    /// NetworkInterface and read local time.
    /// </summary>
    private readonly Func<bool> _networkAvailable;
    private readonly Func<DateTimeOffset> _now;

    public StoreClient(
        string catalogUrl, string storeFolder, HttpMessageHandler? handler = null,
        ILogger? logger = null, Func<bool>? networkAvailable = null,
        Func<DateTimeOffset>? now = null)
    {
        // Null when the text is blank or is neither an http, https or file URL nor a rooted path;
        // GetCatalogAsync then reports NoStoreForVersion without touching the disk.
        _catalogUrl = ToUri(catalogUrl);
        _folder = storeFolder;
        if (handler is not null)
        {
            _http = new HttpClient(handler);
            _http.Timeout = Timeout;
        }
        else
        {
            _http = new HttpClient();
            _http.Timeout = Timeout;
        }
        _logger = logger ?? NullLogger.Instance;
        _networkAvailable = networkAvailable ?? NetworkInterface.GetIsNetworkAvailable;
        _now = now ?? (() => DateTimeOffset.Now);
    }

    public Uri? CatalogUrl => _catalogUrl;

    /// <summary>Test seam: simulate a down or absent store during development.
    /// Checked before the network (and before the real-network check), so the offline and
    /// timeout paths can be exercised without being offline.</summary>
    public StoreSimulation Simulation { get; set; }

    public HttpClient Http => _http;

    /// <summary>
    /// ReadCache needs both this file and MetaFile; a catalog without its meta is ignored.
    /// </summary>
    private string CacheFile => Path.Combine(_folder, "catalog.json");
    private string MetaFile => Path.Combine(_folder, "catalog.meta.json");
    private string ImagesFolder => Path.Combine(_folder, "images");

    /// <returns>Three outcomes: offline / not responding / no store (with cached fallback).</returns>
    public async Task<CatalogResult> GetCatalogAsync(bool forceRefresh, CancellationToken cancellationToken = default)
    {
        if (_catalogUrl is null)
            return new CatalogResult(CatalogOutcome.NoStoreForVersion);

        // The saved copy is read even when forceRefresh is set, because it is the fallback for
        // every download failure below.
        var cached = ReadCache();
        if (!forceRefresh && cached is { } fresh && _now() - fresh.FetchedAt < MaxAge)
            return Shown(CatalogOutcome.Fresh, fresh.Catalog, fresh.FetchedAt);

        string json;
        try
        {
            json = await DownloadTextAsync(_catalogUrl, cancellationToken);
        }
        catch (StoreUnavailableException ex)
        {
            _logger.LogInformation("Store catalog unavailable ({Kind}): {Message}", ex.Kind, ex.Message);
            // NotFound means no store for this version whether or not a copy is saved; any other
            // kind returns the saved copy as CachedOffline or CachedNotResponding, or bare Offline
            // or NotResponding when nothing is saved.
            return ex.Kind switch
            {
                UnavailableKind.NotFound => new CatalogResult(CatalogOutcome.NoStoreForVersion),
                _ => cached is { } c
                    ? Shown(ex.Kind == UnavailableKind.Offline ? CatalogOutcome.CachedOffline : CatalogOutcome.CachedNotResponding, c.Catalog, c.FetchedAt)
                    : new CatalogResult(ex.Kind == UnavailableKind.Offline ? CatalogOutcome.Offline : CatalogOutcome.NotResponding)
            };
        }

        StoreCatalog catalog;
        try
        {
            // Parse drops bad entries and lists them in problems; only an unreadable document
            // throws, and that is treated like a store that does not respond.
            catalog = StoreCatalogParser.Parse(json, _catalogUrl, out var problems);
            foreach (var problem in problems)
                _logger.LogWarning("Store catalog entry skipped: {Problem}", problem);
        }
        catch (StoreCatalogException ex)
        {
            _logger.LogWarning("Store catalog unreadable: {Message}", ex.Message);
            return cached is { } c
                ? Shown(CatalogOutcome.CachedNotResponding, c.Catalog, c.FetchedAt)
                : new CatalogResult(CatalogOutcome.NotResponding);
        }

        // A newer schema is returned as NoStoreForVersion before WriteCache runs, so the older
        // saved copy on disk stays in place.
        if (catalog.SchemaVersion > StoreCatalogParser.CurrentSchemaVersion)
        {
            _logger.LogInformation("Store catalog schema {Schema} is newer than this app understands", catalog.SchemaVersion);
            return new CatalogResult(CatalogOutcome.NoStoreForVersion);
        }

        // The timestamp is taken after the download, so the hour of freshness counts from arrival.
        var fetchedAt = _now();
        WriteCache(json, fetchedAt);
        return Shown(CatalogOutcome.Fresh, catalog, fetchedAt);
    }

    /// <summary>
    /// Empty replaces only Fresh, including a fresh copy read from disk; a saved catalog with no
    /// plugins shown after a failure keeps its Cached outcome.
    /// </summary>
    private static CatalogResult Shown(CatalogOutcome outcome, StoreCatalog catalog, DateTimeOffset fetchedAt) =>
        catalog.Plugins.Count == 0 && outcome is CatalogOutcome.Fresh
            ? new CatalogResult(CatalogOutcome.Empty, catalog, fetchedAt)
            : new CatalogResult(outcome, catalog, fetchedAt);

    /// <summary>
    /// Returns null rather than throwing when either file is missing, the meta names another URL,
    /// the schema is too new, or reading or parsing fails.
    /// </summary>
    public (StoreCatalog Catalog, DateTimeOffset FetchedAt)? ReadCache()
    {
        try
        {
            if (!File.Exists(CacheFile) || !File.Exists(MetaFile)) return null;
            var meta = JsonSerializer.Deserialize<CacheMeta>(File.ReadAllText(MetaFile));
            // A catalog saved for a different store URL, such as after the configured address
            // changed, is never shown for the current one.
            if (meta is null || _catalogUrl is null || meta.Url != _catalogUrl.AbsoluteUri) return null;
            var catalog = StoreCatalogParser.Parse(File.ReadAllText(CacheFile), _catalogUrl, out _);
            return catalog.SchemaVersion <= StoreCatalogParser.CurrentSchemaVersion ? (catalog, meta.FetchedAt) : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException or StoreCatalogException)
        {
            _logger.LogInformation("Saved store catalog unreadable: {Message}", ex.Message);
            return null;
        }
    }

    private void WriteCache(string json, DateTimeOffset fetchedAt)
    {
        try
        {
            Directory.CreateDirectory(_folder);
            // Writing to a .tmp file and moving it over the old one means a reader never sees a
            // half-written catalog; the meta file is written after the move.
            File.WriteAllText(CacheFile + ".tmp", json);
            File.Move(CacheFile + ".tmp", CacheFile, overwrite: true);
            // The null-forgiving operator holds because WriteCache is reached only after
            // GetCatalogAsync has checked that _catalogUrl is not null.
            File.WriteAllText(MetaFile, JsonSerializer.Serialize(new CacheMeta { Url = _catalogUrl!.AbsoluteUri, FetchedAt = fetchedAt }, Json));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogWarning(ex, "Couldn't save the store catalog");
        }
    }

    /// <summary>Icons and screenshots, cached on first display.</summary>
    public async Task<string?> GetImageAsync(Uri url, CancellationToken cancellationToken = default)
    {
        if (url.IsFile) // files stay referenced, not copied
            return File.Exists(url.LocalPath) ? url.LocalPath : null;

        // The name is the first 32 hex characters of SHA-256 over the absolute URI plus the
        // extension of the URL path, such as ".png", so one URL always maps to one file and an
        // existing file is used with no expiry.
        var name = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(url.AbsoluteUri)))[..32] + Path.GetExtension(url.AbsolutePath);
        var file = Path.Combine(ImagesFolder, name);
        if (File.Exists(file)) return file;

        try
        {
            // The whole image is held in memory, written to .tmp and then moved, so a partly
            // written file never matches the existence check above.
            var bytes = await _http.GetByteArrayAsync(url, cancellationToken);
            Directory.CreateDirectory(ImagesFolder);
            await File.WriteAllBytesAsync(file + ".tmp", bytes, cancellationToken);
            File.Move(file + ".tmp", file, overwrite: true);
            return file;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException or UnauthorizedAccessException)
        {
            _logger.LogInformation("Store image {Url} not loaded: {Message}", url, ex.Message);
            return null;
        }
    }

    private async Task<string> DownloadTextAsync(Uri url, CancellationToken cancellationToken)
    {
        // The simulation is checked before file and network access, so it also overrides a local
        // development store.
        switch (Simulation)
        {
            case StoreSimulation.Offline: throw new StoreUnavailableException(UnavailableKind.Offline, "Simulated: offline.");
            case StoreSimulation.NotResponding: throw new StoreUnavailableException(UnavailableKind.NotResponding, "Simulated: not responding.");
            case StoreSimulation.NotFound: throw new StoreUnavailableException(UnavailableKind.NotFound, "Simulated: 404.");
        }

        // A missing file or folder means no store; any other read error counts as not responding.
        if (url.IsFile) // local folder — development
        {
            try { return await File.ReadAllTextAsync(url.LocalPath, cancellationToken); }
            catch (Exception ex) when (ex is FileNotFoundException or DirectoryNotFoundException) { throw new StoreUnavailableException(UnavailableKind.NotFound, ex.Message); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { throw new StoreUnavailableException(UnavailableKind.NotResponding, ex.Message); }
        }

        // Checked before sending, so a machine with no network reports Offline at once instead of
        // waiting for the timeout.
        if (!_networkAvailable())
            throw new StoreUnavailableException(UnavailableKind.Offline, "No network connection.");

        try
        {
            using var response = await _http.GetAsync(url, cancellationToken);
            // Both 404 and 410 mean no store for this version; any other failure status, such as
            // 500 or 503, counts as not responding.
            if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.Gone)
                throw new StoreUnavailableException(UnavailableKind.NotFound, $"HTTP {(int)response.StatusCode}");
            if (!response.IsSuccessStatusCode)
                throw new StoreUnavailableException(UnavailableKind.NotResponding, $"HTTP {(int)response.StatusCode}");
            return await response.Content.ReadAsStringAsync(cancellationToken);
        }
        catch (HttpRequestException ex)
        {
            throw new StoreUnavailableException(IsOffline(ex) ? UnavailableKind.Offline : UnavailableKind.NotResponding, ex.Message);
        }
        catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
        {
            throw new StoreUnavailableException(UnavailableKind.NotResponding, "Timed out: " + ex.Message);
        }
    }

    /// <summary>"I'm not connected" vs. "it's connected but doesn't answer" — the same isn't said.</summary>
    internal static bool IsOffline(HttpRequestException ex) =>
        ex.HttpRequestError == HttpRequestError.NameResolutionError
        || ex.InnerException is SocketException
        {
            SocketErrorCode: SocketError.NetworkDown or SocketError.NetworkUnreachable
                or SocketError.HostUnreachable or SocketError.HostNotFound or SocketError.NoData
        };

    private static Uri? ToUri(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        if (Uri.TryCreate(text, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeFile))
            return uri;
        // a plain path also counts as an absolute folder (a development store)
        return Path.IsPathRooted(text) ? new Uri(Path.GetFullPath(text)) : null;
    }

    /// <summary>
    /// Thrown only by DownloadTextAsync and caught in GetCatalogAsync, where Kind chooses the
    /// outcome.
    /// </summary>
    private sealed class StoreUnavailableException : Exception
    {
        public StoreUnavailableException(UnavailableKind kind, string message) : base(message) { Kind = kind; }
        public UnavailableKind Kind { get; }
    }

    private enum UnavailableKind { Offline, NotResponding, NotFound }

    /// <summary>
    /// Stored as catalog.meta.json beside the catalog; Url holds the AbsoluteUri that ReadCache
    /// compares against the current catalog URL.
    /// </summary>
    private sealed class CacheMeta
    {
        public string Url { get; set; } = "";
        public DateTimeOffset FetchedAt { get; set; }
    }
}

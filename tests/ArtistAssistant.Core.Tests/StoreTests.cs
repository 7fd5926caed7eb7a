/*
 * Exercises the plugin store client against the local TestServer. It covers parsing the catalog,
 * fetching and caching the catalog and its images, and the outcome chosen when the server lacks
 * the catalog or is down. It also covers downloading packages with hash, signature, SDK and
 * free-space checks, and resolving each entry's state from what is installed. The constructor
 * makes one official key pair per test instance, so packages Serve signs with _pem verify against
 * _official.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Store;

namespace ArtistAssistant.Core.Tests;

public class StoreTests : IDisposable
{
    readonly TempDir _dir = new();
    readonly TestServer _server = new();
    readonly string _pem;
    readonly TrustedPublisher _official;

    public StoreTests() => (_pem, _official) = PluginSigning.CreateKeyPair(StoreStatus.OfficialPublisher);

    public void Dispose() { _server.Dispose(); _dir.Dispose(); }

    /// <summary>
    /// Builds an entry in the JSON shape the parser reads. The default sha is 64 a characters,
    /// which matches no served package, and url is relative unless given.
    /// </summary>
    static object Entry(string id, string version = "1.0.0", string url = "p.aaplugin", long size = 1, string? sha = null,
        string? minAppVersion = null, string[]? permissions = null)
        => new { id, name = id, publisher = "Artist Assistant", summary = "s", version, minAppVersion, permissions,
            download = new { url, size, sha256 = sha ?? new string('a', 64) } };

    /// <summary>
    /// Wraps entries in a schema-1 catalog; with no arguments the plugins list is empty.
    /// </summary>
    static byte[] Catalog(params object[] plugins)
        => JsonSerializer.SerializeToUtf8Bytes(new { schemaVersion = 1, updatedAt = "2025-01-02T03:04:05Z", plugins });

    /// <summary>
    /// Parses a one-entry catalog against a base URI and returns that entry, discarding any
    /// problems.
    /// </summary>
    static StoreEntry Parse(object entry)
        => StoreCatalogParser.Parse(Encoding.UTF8.GetString(Catalog(entry)), new Uri("https://s.example/"), out _).Plugins[0];

    /// <summary>
    /// The network is always reported as available, so the client always tries the server.
    /// </summary>
    static StoreClient Client(string url, string folder) => new(url, folder, networkAvailable: () => true);

    [Fact]
    public void CatalogParseKeepsGoodEntriesAndReportsBadOnes()
    {
        var json = Encoding.UTF8.GetString(Catalog(
            Entry("com.example.a", permissions: ["legacy5", "network", "legacyData"]),
            Entry("Bad Id"),
            Entry("com.example.a", "2.0.0"),
            Entry("com.example.b", url: "javascript:alert(1)")));

        var catalog = StoreCatalogParser.Parse(json, new Uri("https://store.example/v6/catalog.json"), out var problems);

        var a = Assert.Single(catalog.Plugins);
        // The relative download URL resolves against the catalog's own URL. Permissions come back
        // sorted with legacy5 dropped, and an entry with no minAppVersion gets 6.0.0.
        Assert.Equal(new Uri("https://store.example/v6/p.aaplugin"), a.DownloadUrl);
        Assert.Equal(["legacyData", "network"], a.Permissions);
        Assert.Equal(SemVersion.Parse("6.0.0"), a.MinAppVersion);
        // Bad entries are skipped and reported by index. For the repeated id the first listing is
        // kept and the second reported, and a javascript: URL counts as having no url.
        Assert.Equal(["plugins[1]: bad id 'Bad Id'", "plugins[2]: com.example.a is listed twice",
            "plugins[3]: com.example.b: download needs url, size and sha256"], problems);

        // An unknown schema version yields no plugins rather than an error, while a catalog
        // without schemaVersion throws.
        Assert.Empty(StoreCatalogParser.Parse(json.Replace("\"schemaVersion\":1", "\"schemaVersion\":2"), null, out _).Plugins);
        Assert.Throws<StoreCatalogException>(() => StoreCatalogParser.Parse("""{ "plugins": [] }""", null, out _));
    }

    [Fact]
    public async Task CatalogAndImagesComeFromTheServerAndAreCached()
    {
        _server.Files["catalog.json"] = Catalog(Entry("com.example.a"));
        _server.Files["img/icon.png"] = [1, 2, 3];
        var client = Client(_server.Url + "catalog.json", _dir.Path);

        var result = await client.GetCatalogAsync(forceRefresh: false);
        Assert.Equal(CatalogOutcome.Fresh, result.Outcome);
        Assert.Equal("com.example.a", Assert.Single(result.Catalog!.Plugins).Id);
        var image = await client.GetImageAsync(new Uri(_server.Url + "img/icon.png"));
        Assert.Equal([1, 2, 3], File.ReadAllBytes(image!));

        _server.Files["catalog.json"] = Catalog();
        Assert.True((await client.GetCatalogAsync(false)).HasPlugins); // under an hour old: not fetched again
        _server.Files.Remove("img/icon.png");
        // Once fetched, the image is served from the cache, so removing it from the server changes
        // nothing.
        Assert.Equal(image, await client.GetImageAsync(new Uri(_server.Url + "img/icon.png")));
    }

    [Fact]
    public async Task CatalogIsServedFromTheCacheWhenTheServerIsDown()
    {
        _server.Files["catalog.json"] = Catalog(Entry("com.example.a"));
        var client = Client(_server.Url + "catalog.json", _dir["store"]);
        var fetched = await client.GetCatalogAsync(false);
        _server.Files.Clear(); // 404: no store for this version, and the saved copy is not offered
        Assert.Equal(CatalogOutcome.NoStoreForVersion, (await client.GetCatalogAsync(forceRefresh: true)).Outcome);

        _server.Dispose();
        // With the server gone, a forced refresh falls back to the saved catalog and keeps its
        // original fetch time. With nothing saved, the outcome is NotResponding.
        var down = await client.GetCatalogAsync(forceRefresh: true);
        Assert.Equal(CatalogOutcome.CachedNotResponding, down.Outcome);
        Assert.Equal((fetched.FetchedAt, "com.example.a"), (down.FetchedAt, down.Catalog!.Plugins[0].Id));
        Assert.Equal(CatalogOutcome.NotResponding, (await Client(_server.Url + "catalog.json", _dir["empty"]).GetCatalogAsync(false)).Outcome);
    }

    /// <summary>Serves a package built from the manifest and returns its catalog entry.</summary>
    StoreEntry Serve(string manifest, bool signed = true, string? sha = null)
    {
        // Each build gets a unique file name. The entry carries the served bytes' real size and,
        // unless overridden, their real SHA-256 as lower-case hex.
        var bytes = File.ReadAllBytes(Pkg.Build(_dir[Guid.NewGuid().ToString("N")], manifest,
            signed ? (_pem, StoreStatus.OfficialPublisher) : null));
        _server.Files["p.aaplugin"] = bytes;
        return Parse(Entry("com.example.demo", url: _server.Url + "p.aaplugin", size: bytes.Length,
            sha: sha ?? Convert.ToHexStringLower(SHA256.HashData(bytes))));
    }

    /// <summary>
    /// The downloader trusts only the official key and checks each package's SDK against the
    /// host's.
    /// </summary>
    PluginDownloader Downloader() => new(_dir["downloads"], new HttpClient(), [_official], Pkg.HostSdk);

    [Fact]
    public async Task DownloadChecksAndReadsTheOfficialPackage()
    {
        var result = await Downloader().DownloadAsync(Serve(Pkg.Manifest()));

        Assert.Equal(DownloadFailure.None, result.Failure);
        Assert.Same(_official, result.Package!.SignedBy);
        Assert.True(File.Exists(result.Package.SourcePath));
    }

    [Fact]
    public async Task DownloadWithAWrongHashSignerSdkOrNoRoomIsRefused()
    {
        var downloader = Downloader();

        // A hash mismatch is refused, and nothing is left in the downloads folder.
        var badHash = await downloader.DownloadAsync(Serve(Pkg.Manifest(), sha: new string('0', 64)));
        Assert.Equal(DownloadFailure.Damaged, badHash.Failure);
        Assert.Contains("SHA-256", badHash.Message);
        Assert.Empty(Directory.EnumerateFiles(_dir["downloads"]));

        var unsigned = await downloader.DownloadAsync(Serve(Pkg.Manifest(), signed: false));
        // A well-formed but unsigned package is reported as Damaged, with a message naming the
        // plugin.
        Assert.Equal((DownloadFailure.Damaged, "com.example.demo: not signed by Artist Assistant"), (unsigned.Failure, unsigned.Message));
        Assert.Equal(DownloadFailure.NeedsNewerApp, (await downloader.DownloadAsync(Serve(Pkg.Manifest(sdk: "1.9")))).Failure);

        var entry = Serve(Pkg.Manifest());
        // Free space is stubbed to one byte short of three times the download size, and
        // NeededBytes shows that triple is what the downloader asks for.
        downloader.FreeSpace = _ => 3 * entry.DownloadSize - 1;
        var full = await downloader.DownloadAsync(entry);
        Assert.Equal((DownloadFailure.NoSpace, 3 * entry.DownloadSize), (full.Failure, full.NeededBytes));
    }

    [Theory]
    [InlineData("1.1.0", null, null, "", true, null, StorePluginState.NotInstalled)]
    [InlineData("1.1.0", "7.0.0", null, "", true, null, StorePluginState.NeedsNewerApp)]
    [InlineData("1.1.0", null, "1.0.0", "Artist Assistant", true, null, StorePluginState.UpdateAvailable)]
    [InlineData("1.1.0", "7.0.0", "1.0.0", "Artist Assistant", true, null, StorePluginState.NeedsNewerApp)]
    [InlineData("1.1.0", null, "1.0.0", "File", true, null, StorePluginState.Installed)]
    [InlineData("1.0.0", null, "1.0.0", "Artist Assistant", false, null, StorePluginState.InstalledOff)]
    [InlineData("1.2.0", null, "1.0.0", "Artist Assistant", true, "1.1.0", StorePluginState.RestartPending)]
    public void StoreStateIsResolvedFromCatalogAndInstall(string published, string? minApp, string? installed,
        string signedBy, bool enabled, string? pending, StorePluginState expected)
    {
        // A minAppVersion above 6.2.0 gives NeedsNewerApp even when an update also exists. A newer
        // version counts as an update for the official publisher's install but not for one from
        // File. A disabled plugin at the published version is InstalledOff. A pending version
        // gives RestartPending even though 1.2.0 is newer still.
        var entry = Parse(Entry("com.example.a", published, minAppVersion: minApp));
        var info = installed is null ? null : new InstalledInfo("com.example.a", SemVersion.Parse(installed), enabled,
            signedBy, true, pending is null ? null : SemVersion.Parse(pending));
        Assert.Equal(expected, StoreStatus.Resolve(entry, info, SemVersion.Parse("6.2.0")));
    }

    [Fact]
    public void UpdatesAndNewPermissionsAreListed()
    {
        var catalog = new StoreCatalog(1, DateTimeOffset.Now, [Parse(Entry("com.example.a", "2.0.0")), Parse(Entry("com.example.b", "2.0.0"))]);
        Dictionary<string, InstalledInfo> installed = new()
        {
            ["com.example.a"] = new("com.example.a", SemVersion.Parse("1.0.0"), true, StoreStatus.OfficialPublisher, true, null),
        };

        // Only installed plugins with a newer catalog version are listed; b is not installed, so
        // it is not an update.
        Assert.Equal(["com.example.a"], StoreStatus.Updates(catalog, installed, SemVersion.Parse("6.0.0")).Select(e => e.Id));
        // Comparison is case-sensitive, so Files.Read counts as new beside files.read, and repeats
        // collapse to one.
        Assert.Equal(["Files.Read", "network"], StoreStatus.NewPermissions(["files.read"], ["files.read", "Files.Read", "network", "network"]));
    }
}

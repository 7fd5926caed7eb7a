// Stand-in for the plugin store and its "Artist Assistant" signing key, which belong to the maker and can't be had.
// Given a folder of plugin layouts (manifest.json + lib/) or .aaplugin files, it signs each plugin with its own
// "Artist Assistant" key pair (made with Core's PluginSigning on the first run, kept in the output folder and reused),
// writes the packages and a catalog.json that StoreCatalogParser reads into the output folder, and writes the key's
// public half as TrustedPublishers.json into the app's output folder, so that app trusts this store and no other.
//
//   StoreStandIn <plugins folder> <output folder> <app output folder> [--replaces5x <id>=<5.x tool name>]...
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Store;

if (args.Length < 3)
{
    Console.Error.WriteLine("usage: StoreStandIn <plugins folder> <output folder> <app output folder> [--replaces5x <id>=<5.x tool name>]...");
    return 2;
}

var input = Path.GetFullPath(args[0]);
var output = Directory.CreateDirectory(args[1]).FullName;
var app = Directory.CreateDirectory(args[2]).FullName;
var replaces = new Dictionary<string, string>();
for (var i = 3; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--replaces5x" && args[i + 1].Split('=', 2) is [var id, var name]) replaces[id] = name;
}

var web = new JsonSerializerOptions(JsonSerializerDefaults.Web)
{
    WriteIndented = true,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
};
var keyFile = Path.Combine(output, "store-key.pem");
var publicFile = Path.Combine(output, "TrustedPublishers.json");
if (!File.Exists(keyFile) || !File.Exists(publicFile))
{
    var (pem, key) = PluginSigning.CreateKeyPair(StoreStatus.OfficialPublisher);
    File.WriteAllText(keyFile, pem);
    File.WriteAllText(publicFile, JsonSerializer.Serialize(new[] { key }, web));
}
var privateKey = File.ReadAllText(keyFile);
File.Copy(publicFile, Path.Combine(app, "TrustedPublishers.json"), overwrite: true);

// The app these plugins are published for: its build's version, when it has been built.
var appAssembly = Path.Combine(app, "ArtistAssistant.App.dll");
var minAppVersion = File.Exists(appAssembly) ? AssemblyName.GetAssemblyName(appAssembly).Version?.ToString(3) : null;

var entries = new List<object>();
foreach (var source in Directory.EnumerateFileSystemEntries(input).Order(StringComparer.Ordinal))
{
    var files = Directory.Exists(source) ? FromLayout(source)
        : source.EndsWith(".aaplugin", StringComparison.OrdinalIgnoreCase) ? FromPackage(source)
        : null;
    if (files is null) continue;
    if (!files.TryGetValue(PluginPackageReader.ManifestFileName, out var manifestBytes))
    {
        Console.Error.WriteLine($"{source}: no manifest.json, skipped");
        continue;
    }

    var manifest = ManifestReader.Parse(Encoding.UTF8.GetString(manifestBytes));
    var text = PluginSigning.CanonicalText(files.Select(f => (f.Key, SHA256.HashData(f.Value))));
    files[PluginSigning.SignatureFileName] = Encoding.UTF8.GetBytes(
        PluginSigning.WriteSignatureFile(PluginSigning.Sign(text, privateKey, StoreStatus.OfficialPublisher)));

    var packageName = $"{manifest.Id}-{manifest.Version}.aaplugin";
    var package = Path.Combine(output, packageName);
    File.Delete(package);
    using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
    {
        foreach (var (name, bytes) in files)
        {
            using var stream = zip.CreateEntry(name).Open();
            stream.Write(bytes);
        }
    }

    var packageBytes = File.ReadAllBytes(package);
    entries.Add(new
    {
        id = manifest.Id,
        name = manifest.Name,
        publisher = StoreStatus.OfficialPublisher,
        summary = manifest.Description.Length > 0 ? manifest.Description : manifest.Name,
        version = manifest.Version,
        minAppVersion,
        permissions = manifest.Permissions,
        replaces5x = replaces.GetValueOrDefault(manifest.Id),
        download = new { url = packageName, size = packageBytes.Length, sha256 = Convert.ToHexStringLower(SHA256.HashData(packageBytes)) },
    });
    Console.WriteLine($"{manifest.Id} {manifest.Version} -> {package}");
}

File.WriteAllText(Path.Combine(output, "catalog.json"), JsonSerializer.Serialize(new
{
    schemaVersion = StoreCatalogParser.CurrentSchemaVersion,
    updatedAt = DateTimeOffset.UtcNow,
    plugins = entries,
}, web));
Console.WriteLine($"catalog: {new Uri(Path.Combine(output, "catalog.json")).AbsoluteUri}");
return 0;

// Every file of a laid-out plugin, by its path inside the package; an old signature is replaced.
static Dictionary<string, byte[]> FromLayout(string folder) =>
    Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
        .Select(f => (Name: Path.GetRelativePath(folder, f).Replace('\\', '/'), File: f))
        .Where(f => f.Name != PluginSigning.SignatureFileName)
        .ToDictionary(f => f.Name, f => File.ReadAllBytes(f.File));

static Dictionary<string, byte[]> FromPackage(string file)
{
    using var zip = ZipFile.OpenRead(file);
    return PluginPackageReader.SafeEntries(zip).Where(e => e.FullName != PluginSigning.SignatureFileName).ToDictionary(e => e.FullName, e =>
    {
        using var stream = e.Open();
        using var bytes = new MemoryStream();
        stream.CopyTo(bytes);
        return bytes.ToArray();
    });
}

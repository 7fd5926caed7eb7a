/*
 * Provides the shared fixtures. TempDir gives each test its own folder. Pkg writes .aaplugin zips
 * and can sign them over the same canonical text the reader checks. TestServer serves in-memory
 * bytes over HTTP on a loopback port, answering 404 for anything not in Files.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Tests;

/// <summary>A fresh folder under the system temp folder, deleted afterwards.</summary>
sealed class TempDir : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory picks a unique name per instance, so tests running in parallel get
    /// separate folders.
    /// </summary>
    public string Path { get; } = Directory.CreateTempSubdirectory("aa-core-tests-").FullName;
    /// <summary>
    /// Only joins the name to the folder and creates nothing, so callers make any files or folders
    /// themselves.
    /// </summary>
    public string this[string name] => System.IO.Path.Combine(Path, name);
    /// <summary>
    /// An IOException, such as from a file still in use, is swallowed so cleanup cannot fail a
    /// test.
    /// </summary>
    public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
}

/// <summary>Builds .aaplugin packages: manifest.json, lib/&lt;assembly&gt;.dll, icon.png, extras, optionally signed.</summary>
static class Pkg
{
    /// <summary>
    /// The SDK version handed to the package reader. Manifests default to 1.0, which passes, while
    /// 1.9 is refused as too new.
    /// </summary>
    public const string HostSdk = "1.8";

    public static string Manifest(string id = "com.example.demo", string version = "1.0.0", string sdk = "1.0",
        string assembly = "Demo", params object[] dependencies)
        => JsonSerializer.Serialize(new
        {
            id, name = id, version, author = "Tester", sdkVersion = sdk,
            entry = new { assembly = $"lib/{assembly}.dll", type = $"{assembly}.Plugin" },
            permissions = new[] { "notifications" }, dependencies,
        });

    /// <summary>
    /// The dll goes to the path the manifest's entry names. Extras are added after it, and the
    /// canonical text covers every file written before the signature, extras included. An extra
    /// whose name is already used becomes a second entry with that name.
    /// </summary>
    public static string Build(string path, string manifest, (string Pem, string Publisher)? signer = null,
        params (string Name, byte[] Bytes)[] extra)
    {
        var assembly = JsonDocument.Parse(manifest).RootElement.GetProperty("entry").GetProperty("assembly").GetString()!;
        List<(string Name, byte[] Bytes)> files =
            [("manifest.json", Encoding.UTF8.GetBytes(manifest)), (assembly, "MZ"u8.ToArray()), ("icon.png", [0x89, 0x50])];
        files.AddRange(extra);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var (name, bytes) in files) Write(zip, name, bytes);
        if (signer is { } key)
        {
            var text = PluginSigning.CanonicalText(files.Select(f => (f.Name, SHA256.HashData(f.Bytes))));
            Write(zip, PluginSigning.SignatureFileName,
                Encoding.UTF8.GetBytes(PluginSigning.WriteSignatureFile(PluginSigning.Sign(text, key.Pem, key.Publisher))));
        }
        return path;
    }

    /// <summary>Swaps one entry's bytes in an existing zip.</summary>
    public static void Replace(string path, string name, byte[] bytes)
    {
        using var zip = ZipFile.Open(path, ZipArchiveMode.Update);
        // Deleting first leaves a single entry with that name, and ?. skips the delete when there
        // is none. The signature file is left unchanged, so a signed package no longer verifies.
        zip.GetEntry(name)?.Delete();
        Write(zip, name, bytes);
    }

    static void Write(ZipArchive zip, string name, byte[] bytes)
    {
        using var s = zip.CreateEntry(name).Open();
        s.Write(bytes);
    }
}

/// <summary>A tiny HTTP server on 127.0.0.1 serving <see cref="Files"/> by path; 404 otherwise.</summary>
sealed class TestServer : IDisposable
{
    readonly HttpListener _listener = new();
    public Dictionary<string, byte[]> Files { get; } = [];
    /// <summary>
    /// FreePort binds to port 0, reads the port the OS assigned and releases it. HttpListener then
    /// takes that port, which could in principle be claimed by something else in between.
    /// </summary>
    public string Url { get; } = $"http://127.0.0.1:{FreePort()}/";

    public TestServer()
    {
        _listener.Prefixes.Add(Url);
        _listener.Start();
        // The serve loop runs in the background and ends once the listener is closed.
        _ = Task.Run(Serve);
    }

    public static int FreePort()
    {
        using var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext c;
            try { c = await _listener.GetContextAsync(); }
            catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException or InvalidOperationException) { return; }
            // The request path without its leading slash is the Files key, so a URL ending
            // catalog.json or img/icon.png matches those keys.
            if (Files.TryGetValue(c.Request.Url!.AbsolutePath.TrimStart('/'), out var body))
                await c.Response.OutputStream.WriteAsync(body);
            else
                c.Response.StatusCode = 404;
            // Close sends the response, including a 404 with an empty body.
            c.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}

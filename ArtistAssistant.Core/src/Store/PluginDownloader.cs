using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using ArtistAssistant.Core.Plugins;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.Core.Store;

/// <summary>
/// Puts a store plugin on this computer: the .aaplugin file is copied (from a
/// local catalog) or downloaded, its size and SHA-256 are checked against the
/// catalog, and the package's own signature and manifest are read. The caller
/// installs the returned package itself — this class does not share one
/// PluginManager with the loader. Every step that can fail ends
/// as DownloadResult, none throws.
/// </summary>
public sealed class PluginDownloader
{
    /// <summary>
    /// The download, the copy into the plugins folder
    /// and the unpack each take about one file's size, hence this factor.
    /// </summary>
    public const int SpaceFactor = 3;

    private readonly string _downloadsFolder;
    private readonly HttpClient _http;
    private readonly IReadOnlyList<TrustedPublisher> _trusted;
    private readonly string _hostSdkVersion;
    private readonly ILogger _logger;

    public PluginDownloader(string downloadsFolder, HttpClient http,
        IEnumerable<TrustedPublisher> trusted, string hostSdkVersion, ILogger? logger = null)
    {
        _downloadsFolder = downloadsFolder;
        _http = http;
        _hostSdkVersion = hostSdkVersion;
        _logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
        // The publishers are copied into a list once, so later changes to the caller's sequence
        // don't change this downloader.
        var trustedList = new List<TrustedPublisher>();
        trustedList.AddRange(trusted);
        _trusted = trustedList.AsReadOnly();
        FreeSpace = folder => new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder))!).AvailableFreeSpace;
    }

    /// <summary>Test-only switch: failure is tested on a local catalog, not a default user setting.</summary>
    public bool SimulateNetworkFailure { get; set; }

    /// <summary>Stands in for a full disk in a unit test; the drive check itself is not unit-testable.</summary>
    public Func<string, long> FreeSpace { get; set; }

    public async Task<DownloadResult> DownloadAsync(StoreEntry entry, IProgress<DownloadProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(_downloadsFolder);
        var final = Path.Combine(_downloadsFolder, $"{entry.Id}-{entry.Version}.aaplugin");
        var part = final + ".part";

        // The free space is checked before the copy, not
        // halfway through it.
        var needed = entry.DownloadSize * SpaceFactor;
        // Only names the drive in the NoSpace result; the trailing backslash is dropped so "C:\"
        // reads as "C:".
        var drive = Path.GetPathRoot(Path.GetFullPath(_downloadsFolder))!.TrimEnd('\\');
        if (FreeSpace(_downloadsFolder) < needed)
            return new DownloadResult(DownloadFailure.NoSpace, null, needed, drive, null);

        try
        {
            Delete(part);
            Delete(final);
            if (SimulateNetworkFailure)
                throw new HttpRequestException("Simulated: the connection dropped.");

            await CopyAsync(entry, part, progress, cancellationToken);

            // Size first, then the hash: a size mismatch says the download was
            // cut off, which is worth more to the user than "hash incorrect".
            var actualSize = new FileInfo(part).Length;
            if (actualSize != entry.DownloadSize)
                return Damaged(part, $"{entry.Id}: {actualSize} bytes, the catalog says {entry.DownloadSize}");

            string hash;
            await using (var stream = File.OpenRead(part))
            {
                hash = Convert.ToHexStringLower(await SHA256.HashDataAsync(stream, cancellationToken));
            }
            if (hash != entry.Sha256)
                return Damaged(part, $"{entry.Id}: SHA-256 {hash} doesn't match the catalog");
            // The rename happens only after size and hash both match, so a file without the .part
            // suffix has always passed both checks; a later run deletes any leftover .part or
            // final file first.
            File.Move(part, final, overwrite: true);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            Delete(part);
            return new DownloadResult(DownloadFailure.Cancelled, null);
        }
        catch (InvalidDataException ex)
        {
            // The .part file is left for Damaged to delete, so it isn't deleted here first.
            return Damaged(part, $"{entry.Id}: {ex.Message}"); // the copy was given more than the catalog size
        }
        catch (Exception ex) when (ex is HttpRequestException or IOException or TaskCanceledException
            or UnauthorizedAccessException)
        {
            Delete(part);
            _logger.LogInformation("Download of {Id} {Version} failed: {Message}", entry.Id, entry.Version, ex.Message);
            // Network also covers disk and access errors during the copy; the message carries the
            // exception text.
            return new DownloadResult(DownloadFailure.Network, null, 0, null, ex.Message);
        }

        try
        {
            var package = PluginPackageReader.Read(final, _trusted, _hostSdkVersion, cancellationToken);

            // v6 only ever comes from the official store,
            // and the catalog and the package must agree about who it is and what.
            if (package.SignedBy?.Publisher != "Artist Assistant")
                return Damaged(final, $"{entry.Id}: not signed by Artist Assistant");
            // The version is compared by value, not as text, so a manifest version that is written
            // differently but parses to the same version still matches the entry.
            if (package.Manifest.Id != entry.Id || !SemVersion.TryParse(package.Manifest.Version, out var version)
                || version.CompareTo(entry.Version) != 0)
            {
                return Damaged(final, $"{entry.Id}: the package is {package.Manifest.Id} {package.Manifest.Version}");
            }
            return new DownloadResult(DownloadFailure.None, package);
        }
        catch (PackageException ex) when (ex.Problem == PackageProblem.NeedsNewerApp)
        {
            // This failure is not logged as a rejected download; the file is removed because an
            // app too old for it can't use it.
            Delete(final);
            return new DownloadResult(DownloadFailure.NeedsNewerApp, null, message: ex.Message);
        }
        catch (PackageException ex)
        {
            return Damaged(final, $"{entry.Id}: {ex.Message}");
        }
    }

    private async Task CopyAsync(StoreEntry entry, string target, IProgress<DownloadProgress>? progress,
        CancellationToken cancellationToken)
    {
        HttpResponseMessage? response = null;
        Stream source;
        if (entry.DownloadUrl.IsFile)
        {
            source = new FileStream(entry.DownloadUrl.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        else
        {
            // ResponseHeadersRead starts reading before the whole body has arrived, so the size
            // limit in the loop can stop an oversized body early.
            response = await _http.GetAsync(entry.DownloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // Disposing the response first leaves its status code readable for the message.
                response.Dispose();
                throw new HttpRequestException($"HTTP {(int)response.StatusCode}");
            }
            source = await response.Content.ReadAsStreamAsync(cancellationToken);
        }

        try
        {
            await using var output = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.None);
            // The buffer is 81920 bytes, the same size Stream.CopyTo uses by default.
            var buffer = new byte[81920];
            var received = 0L;
            // The zero report lets the progress bar show its total before the first chunk arrives.
            progress?.Report(new DownloadProgress(0, entry.DownloadSize));
            int read;
            while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
            {
                await output.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                received += read;
                // More than the catalog says stops the copy here; less shows up in
                // the size check afterwards.
                if (received > entry.DownloadSize)
                    throw new InvalidDataException("The download is bigger than the catalog says.");
                progress?.Report(new DownloadProgress(received, entry.DownloadSize));
            }
        }
        finally
        {
            await source.DisposeAsync();
            // The response is disposed after its stream, and only exists for http downloads, not
            // for file: ones.
            response?.Dispose();
        }
    }

    private DownloadResult Damaged(string file, string why)
    {
        _logger.LogWarning("Store download rejected: {Why}", why);
        Delete(file);
        return new DownloadResult(DownloadFailure.Damaged, null, message: why);
    }

    private static void Delete(string file)
    {
        // Deleting is best-effort: a locked or read-only file is left in place, and the result
        // already returned still stands.
        try { if (File.Exists(file)) File.Delete(file); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }
}

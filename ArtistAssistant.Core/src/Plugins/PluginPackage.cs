using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// A parsed `.aaplugin` — a zip of the manifest, icon and files. Every entry is
/// checked against zip-slip and zip-bomb before the file list is handed out.
/// </summary>
public sealed record PluginPackage(
    string SourcePath,
    PluginManifest Manifest,
    TrustedPublisher? SignedBy,
    byte[]? Icon,
    IReadOnlyList<string> Files,
    long UncompressedSize)
{
    public bool IsSigned => SignedBy is not null;
}

/// <summary>
/// Reads and validates `.aaplugin` packages. Every check is about refusing,
/// never about repairing: a package either stands up alone or it doesn't load.
/// </summary>
public static class PluginPackageReader
{
    public const string ManifestFileName = "manifest.json";
    public const string IconFileName = "icon.png";

    /// <summary>Up to this much data must still be safe to decompress — guards against zip bombs.</summary>
    public const long MaxUncompressedBytes = 1L << 30; // 1 GiB
    public const int MaxEntries = 20_000;

    /// <summary>
    /// Opens and fully validates a package, or throws PackageException with a
    /// reason the UI can show verbatim.
    /// </summary>
    public static PluginPackage Read(string path, IEnumerable<TrustedPublisher> trusted, string hostSdkVersion,
        CancellationToken cancellationToken = default)
    {
        ZipArchive zip;
        try
        {
            // ZipFile.OpenRead only reads the central directory here; entry data is decompressed
            // later, so damage inside an entry shows up as InvalidDataException in the loop below.
            zip = ZipFile.OpenRead(path);
        }
        catch (Exception ex) when (ex is InvalidDataException or IOException or UnauthorizedAccessException or NotSupportedException)
        {
            throw new PackageException(PackageProblem.Damaged, $"Can't open the file as a package: {ex.Message}");
        }

        // Every exit after this point, including the PackageExceptions thrown inside, disposes the
        // archive and releases the file handle.
        using (zip)
        {
            var entries = SafeEntries(zip);
            // The comparison is exact and case-sensitive, so a "Manifest.json" at the root doesn't
            // count as the manifest.
            var manifestEntry = entries.FirstOrDefault(e => e.FullName == ManifestFileName)
                ?? throw new PackageException(PackageProblem.NotAPlugin, "The package has no manifest.json.");

            PluginManifest manifest;
            try
            {
                manifest = ManifestReader.Parse(ReadText(manifestEntry));
            }
            catch (ManifestException ex)
            {
                throw new PackageException(PackageProblem.Damaged, ex.Message);
            }
            catch (InvalidDataException ex)
            {
                throw new PackageException(PackageProblem.Damaged, $"The package is damaged: {ex.Message}");
            }

            // Case-insensitive here, unlike the manifest lookup, because SafeEntries already
            // refuses names that differ only by case.
            if (!entries.Any(e => e.FullName.Equals(manifest.Entry.Assembly, StringComparison.OrdinalIgnoreCase)))
                throw new PackageException(PackageProblem.Damaged,
                    $"The entry assembly {manifest.Entry.Assembly} isn't in the package.");

            // This runs before any entry is hashed, so an incompatible plugin is refused without
            // decompressing its files.
            if (!SdkCompatibility.IsCompatible(manifest.SdkVersion, hostSdkVersion))
                throw new PackageException(PackageProblem.NeedsNewerApp,
                    $"The plugin targets SDK {manifest.SdkVersion}; this Artist Assistant has SDK {hostSdkVersion}.");

            var files = new List<(string Name, byte[] Bytes)>(entries.Count);
            PluginSignatureFile? signature = null;
            byte[]? icon = null;
            long total = 0;

            try
            {
                foreach (var entry in entries)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // entry.Length is the size the archive declares. The running total stops the
                    // loop once the declared sizes pass 1 GiB, for example a thousand 2 MiB
                    // entries at the 513th.
                    total += entry.Length;
                    if (total > MaxUncompressedBytes)
                        throw new PackageException(PackageProblem.Damaged, "The package is too large.");

                    // The signature file is left out of the hashed list because it can't sign
                    // itself. CanonicalText also drops it by name.
                    if (entry.FullName == PluginSigning.SignatureFileName)
                    {
                        signature = PluginSigning.ReadSignatureFile(ReadText(entry));
                        continue;
                    }

                    // The canonical text covers the extracted bytes.
                    using var stream = entry.Open();
                    // The hash covers the decompressed bytes, so two archives with different
                    // compression but the same content produce the same canonical text.
                    files.Add((entry.FullName, SHA256.HashData(stream)));
                    // The icon is decompressed a second time, because the first stream has already
                    // been read to the end for hashing.
                    if (entry.FullName == IconFileName && entry.Length < 1_000_000)
                    {
                        using var reopened = entry.Open();
                        using var ms = new MemoryStream();
                        reopened.CopyTo(ms);
                        icon = ms.ToArray();
                    }
                }
            }
            catch (InvalidDataException ex)
            {
                throw new PackageException(PackageProblem.Damaged, $"The package is damaged: {ex.Message}");
            }

            // An unsigned package or an unknown signer still loads, with a null publisher. Only
            // IsSigned tells the caller the difference.
            var publisher = PluginSigning.Verify(PluginSigning.CanonicalText(files), signature, trusted);
            return new PluginPackage(path, manifest, publisher, icon,
                [.. entries.Select(e => e.FullName)], total);
        }
    }

    /// <summary>The file entries of a package, with everything unsafe already refused.</summary>
    public static List<ZipArchiveEntry> SafeEntries(ZipArchive zip)
    {
        // This uses the raw entry count, so directory entries count toward the limit too.
        if (zip.Entries.Count > MaxEntries)
            throw new PackageException(PackageProblem.Damaged, "The package has too many files.");

        // Names are compared ignoring case, so "A.dll" and "a.dll" count as duplicates. They would
        // extract to the same file on Windows.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var list = new List<ZipArchiveEntry>();
        foreach (var entry in zip.Entries)
        {
            var name = entry.FullName;
            // A directory entry is skipped without any path check, but only when it is empty and
            // ends in '/'.
            if (name.EndsWith('/') && entry.Length == 0) continue; // directory entry
            if (!IsSafeRelativePath(name))
                throw new PackageException(PackageProblem.Damaged, $"Unsafe path in the package: {name}");
            if (!seen.Add(name))
                throw new PackageException(PackageProblem.Damaged, $"Duplicate file in the package: {name}");
            list.Add(entry);
        }
        return list;
    }

    /// <summary>
    /// A relative, in-package, non-weird path. No drive letters, no `..`, no
    /// rooted paths, nothing that changes meaning between Windows and Linux.
    /// </summary>
    public static bool IsSafeRelativePath(string name)
    {
        // Names of 260 characters or more are refused, so a path can't be longer than the classic
        // Windows MAX_PATH.
        if (name.Length == 0 || name.Length >= 260) return false;
        if (name.Contains('\\') || name.Contains(':') || name.StartsWith('/')) return false;
        // Splitting on '/' turns "a//b" and "a/" into empty parts, and those are refused.
        return name.Split('/').All(part =>
            part.Length > 0 && part is not "." and not ".." &&
            part.IndexOfAny(Path.GetInvalidFileNameChars()) < 0);
    }

    static string ReadText(ZipArchiveEntry entry)
    {
        // ReadText is used for manifest.json and signature.json, and it caps each at 1,000,000
        // bytes of declared size.
        if (entry.Length > 1_000_000)
            throw new PackageException(PackageProblem.Damaged, $"{entry.FullName} is too large.");
        using var reader = new StreamReader(entry.Open(), Encoding.UTF8);
        return reader.ReadToEnd();
    }
}

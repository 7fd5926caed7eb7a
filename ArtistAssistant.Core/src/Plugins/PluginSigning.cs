using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// `signature.json` inside a `.aaplugin`: who signed it, with which key, and
/// the signature itself. The signed bytes are a canonical text built from the
/// manifest and every other file in the package, so any tampering — a swapped
/// assembly, an edited icon, a renamed file — breaks verification.
/// </summary>
public sealed class PluginSignatureFile
{
    public string Publisher { get; set; } = "";
    public string KeyId { get; set; } = "";
    public string Signature { get; set; } = ""; // base64, over CanonicalText
}

/// <summary>A publisher the host trusts: a name, a key id, and the ECDSA P-256 public key.</summary>
public sealed class TrustedPublisher
{
    public string Publisher { get; set; } = "";
    public string KeyId { get; set; } = "";
    public string PublicKey { get; set; } = ""; // base64 SubjectPublicKeyInfo
}

/// <summary>
/// Plugin trust. ECDSA P-256 over a canonical file list — small keys and
/// small signatures.
/// </summary>
public static class PluginSigning
{
    public const string SignatureFileName = "signature.json";

    /// <summary>
    /// One `path\nsha256hex\n` line per file, sorted by path — the exact bytes
    /// that get signed. It's deterministic as long as reader and signer walk
    /// the same files.
    /// </summary>
    public static string CanonicalText(IEnumerable<(string Name, byte[] Bytes)> files)
    {
        var sb = new StringBuilder();
        // The sort uses Ordinal, not the current culture, so the signer and the reader produce the
        // same order on any machine.
        foreach (var (name, bytes) in files
            .Where(f => !f.Name.Equals(SignatureFileName, StringComparison.OrdinalIgnoreCase))
            .Select(f => (Name: f.Name.Replace('\\', '/'), f.Bytes))
            .OrderBy(f => f.Name, StringComparer.Ordinal))
        {
            // Example: a file "lib/a.dll" adds the line "lib/a.dll\n" followed by 64 lowercase hex
            // digits and "\n".
            sb.Append(name).Append('\n').Append(Convert.ToHexStringLower(bytes)).Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>Key id — the first 16 hex digits of the SHA-256 of the public key bytes.</summary>
    public static string KeyIdOf(byte[] subjectPublicKeyInfo)
        => Convert.ToHexStringLower(SHA256.HashData(subjectPublicKeyInfo))[..16];

    /// <summary>A fresh keypair — the private key PEM stays wherever the publisher keeps it; the public part is what a host trusts.</summary>
    public static (string PrivateKeyPem, TrustedPublisher Public) CreateKeyPair(string publisher)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var spki = key.ExportSubjectPublicKeyInfo();
        return (key.ExportPkcs8PrivateKeyPem(),
            new TrustedPublisher { Publisher = publisher, KeyId = KeyIdOf(spki), PublicKey = Convert.ToBase64String(spki) });
    }

    /// <summary>Signs canonical text with a P-256 key (PEM PKCS#8) and returns a single-publisher package signature file.</summary>
    public static PluginSignatureFile Sign(string canonicalText, string privateKeyPem, string publisher)
    {
        using var key = ECDsa.Create();
        key.ImportFromPem(privateKeyPem);
        // ImportFromPem accepts any EC curve, so the key size check is what keeps signing to
        // 256-bit keys.
        if (key.KeySize != 256) throw new CryptographicException("Plugin signing keys are ECDSA P-256.");
        var bytes = key.SignData(Encoding.UTF8.GetBytes(canonicalText), HashAlgorithmName.SHA256);
        return new PluginSignatureFile
        {
            Publisher = publisher,
            KeyId = KeyIdOf(key.ExportSubjectPublicKeyInfo()),
            Signature = Convert.ToBase64String(bytes),
        };
    }

    /// <summary>The publisher whose key verifies the canonical text, or null — unsigned or unknown both mean "untrusted".</summary>
    public static TrustedPublisher? Verify(string canonicalText, PluginSignatureFile? signature, IEnumerable<TrustedPublisher> trusted)
    {
        // A missing, null or empty signature means unsigned, and the method returns null rather
        // than throwing.
        if (signature?.Signature is not { Length: > 0 } sig) return null;
        byte[] sigBytes;
        try { sigBytes = Convert.FromBase64String(sig); } catch (FormatException) { return null; }
        var data = Encoding.UTF8.GetBytes(canonicalText);

        // Several trusted entries may share a KeyId. Each is tried in turn, and the first key that
        // verifies wins.
        foreach (var publisher in trusted.Where(t => t.KeyId == signature.KeyId))
        {
            try
            {
                using var key = ECDsa.Create();
                key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publisher.PublicKey), out _);
                if (key.VerifyData(data, sigBytes, HashAlgorithmName.SHA256)) return publisher;
            }
            catch (Exception ex) when (ex is CryptographicException or FormatException) { }
        }
        return null;
    }

    public static List<TrustedPublisher> ReadTrustedPublishers(string json)
        => JsonSerializer.Deserialize(json, PluginJsonContext.Default.ListTrustedPublisher) ?? [];

    public static string WriteSignatureFile(PluginSignatureFile file)
        => JsonSerializer.Serialize(file, PluginJsonContext.Default.PluginSignatureFile);

    /// <summary>Parse a `signature.json`; malformed means unsigned, never a crash.</summary>
    public static PluginSignatureFile? ReadSignatureFile(string json)
    {
        try { return JsonSerializer.Deserialize(json, PluginJsonContext.Default.PluginSignatureFile); }
        catch (JsonException) { return null; }
    }
}

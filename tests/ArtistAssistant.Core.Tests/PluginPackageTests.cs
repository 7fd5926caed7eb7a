/*
 * Covers plugin packages end to end: manifest parsing and normalisation, signing and verifying a
 * canonical listing of file hashes, and reading whole .aaplugin zips. Unsafe, damaged, oversized
 * or too-new packages are refused with a named problem. A tampered, missing or unknown signature
 * still lets the package read, only as unsigned.
 */
using System.IO.Compression;
using System.Text.Json.Nodes;
using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Tests;

public class PluginPackageTests
{
    [Fact]
    public void ManifestParsesAndIsNormalised()
    {
        // The backslash in the entry path becomes a forward slash, the repeated permission
        // collapses to one, and the padded dependency range still yields its minimum.
        var m = ManifestReader.Parse("""
            { "id": "com.example.demo", "name": "Demo", "version": "1.2.0", "author": "Me", "sdkVersion": "1.0",
              "entry": { "assembly": "lib\\Demo.dll", "type": "Demo.Plugin" },
              "permissions": ["network", "notifications", "network"],
              "dependencies": [{ "id": "com.example.base", "version": " >= 2.0.0 " }] }
            """);
        Assert.Equal("lib/Demo.dll", m.Entry.Assembly);
        Assert.Equal(["network", "notifications"], m.Permissions);
        Assert.True(m.Dependencies[0].TryGetMinimum(out var min) && min == new SemVersion(2, 0, 0));
        Assert.Equal(ManifestProblem.Unreadable, Assert.Throws<ManifestException>(() => ManifestReader.Parse("{")).Problem);
    }

    [Theory]
    [InlineData("name", "\"\"", ManifestProblem.MissingField)]
    [InlineData("id", "\"Com.Example\"", ManifestProblem.InvalidId)]
    [InlineData("version", "\"1.0\"", ManifestProblem.InvalidVersion)]
    [InlineData("sdkVersion", "\"1\"", ManifestProblem.InvalidSdkVersion)]
    [InlineData("entry", """{ "assembly": "lib/x/../Demo.dll", "type": "Demo.Plugin" }""", ManifestProblem.InvalidEntry)]
    [InlineData("permissions", """["camera"]""", ManifestProblem.UnknownPermission)]
    [InlineData("dependencies", """[{ "id": "com.example.demo", "version": "1.0.0" }]""", ManifestProblem.InvalidDependency)]
    public void BadManifestNamesItsProblem(string field, string json, ManifestProblem problem)
    {
        // Starts from a valid manifest and replaces one field, so each case isolates a single
        // problem. The dependency case points at the package's own id.
        var m = JsonNode.Parse(Pkg.Manifest())!.AsObject();
        m[field] = JsonNode.Parse(json);
        Assert.Equal(problem, Assert.Throws<ManifestException>(() => ManifestReader.Parse(m.ToJsonString())).Problem);
    }

    [Fact]
    public void SignAndVerify()
    {
        var (pem, key) = PluginSigning.CreateKeyPair("Acme");
        // The canonical text sorts entries by path and gives each its hash as hex on the next
        // line. It leaves out the signature file itself, so a signature covers every other file.
        var text = PluginSigning.CanonicalText([("lib/b.dll", [2]), ("a.txt", [1]), ("Signature.json", [9])]);
        Assert.Equal("a.txt\n01\nlib/b.dll\n02\n", text);

        // A signature survives writing and reading its file, and verifies against the matching
        // trusted key. It stops verifying once the signed text changes by one character.
        var signature = PluginSigning.ReadSignatureFile(PluginSigning.WriteSignatureFile(PluginSigning.Sign(text, pem, "Acme")));
        var trusted = PluginSigning.ReadTrustedPublishers(
            $$"""[{ "publisher": "Acme", "keyId": "{{key.KeyId}}", "publicKey": "{{key.PublicKey}}" }]""");
        Assert.Equal("Acme", PluginSigning.Verify(text, signature, trusted)?.Publisher);
        Assert.Null(PluginSigning.Verify(text + "x", signature, trusted));
        Assert.Null(PluginSigning.ReadSignatureFile("{ not json"));
    }

    [Fact]
    public void SignedPackageReadsWithItsPublisherAndIcon()
    {
        using var dir = new TempDir();
        var (pem, key) = PluginSigning.CreateKeyPair("Acme");
        var path = Pkg.Build(dir["p.aaplugin"], Pkg.Manifest(), (pem, "Acme"));

        var package = PluginPackageReader.Read(path, [key], Pkg.HostSdk);

        Assert.Equal("com.example.demo", package.Manifest.Id);
        // SignedBy is the trusted key object that matched.
        Assert.Same(key, package.SignedBy);
        Assert.Equal([0x89, 0x50], package.Icon);
        Assert.Contains("lib/Demo.dll", package.Files);
    }

    [Fact]
    public void TamperedUnsignedOrUnknownSignatureIsUntrusted()
    {
        using var dir = new TempDir();
        var (pem, key) = PluginSigning.CreateKeyPair("Acme");
        var (otherPem, _) = PluginSigning.CreateKeyPair("Acme");

        var tampered = Pkg.Build(dir["t.aaplugin"], Pkg.Manifest(), (pem, "Acme"));
        Pkg.Replace(tampered, "lib/Demo.dll", "MZ evil"u8.ToArray());
        var unsigned = Pkg.Build(dir["u.aaplugin"], Pkg.Manifest());
        var stranger = Pkg.Build(dir["s.aaplugin"], Pkg.Manifest(), (otherPem, "Acme"));

        // The publisher name alone earns no trust: both key pairs share it, yet the stranger's
        // signature does not verify.
        foreach (var path in new[] { tampered, unsigned, stranger })
            Assert.False(PluginPackageReader.Read(path, [key], Pkg.HostSdk).IsSigned, path);
    }

    [Fact]
    public void PackageForANewerSdkIsRefused()
    {
        using var dir = new TempDir();
        // SDK 1.9 is newer than the host's 1.8.
        var path = Pkg.Build(dir["p.aaplugin"], Pkg.Manifest(sdk: "1.9"));
        Assert.Equal(PackageProblem.NeedsNewerApp,
            Assert.Throws<PackageException>(() => PluginPackageReader.Read(path, [], Pkg.HostSdk)).Problem);
    }

    [Fact]
    public void UnsafeOrOversizedPackagesAreRefused()
    {
        using var dir = new TempDir();
        PackageException Refused(string path) => Assert.Throws<PackageException>(() => PluginPackageReader.Read(path, [], Pkg.HostSdk));

        // Each extra entry is written beside the files Pkg.Build always adds. ../evil.dll escapes
        // the package root, and lib/demo.DLL differs from lib/Demo.dll only in case, yet it counts
        // as a duplicate.
        var slip = Pkg.Build(dir["slip.aaplugin"], Pkg.Manifest(), null, ("../evil.dll", [1]));
        Assert.Contains("Unsafe path", Refused(slip).Message);
        var twins = Pkg.Build(dir["twins.aaplugin"], Pkg.Manifest(), null, ("lib/demo.DLL", [1]));
        Assert.Contains("Duplicate", Refused(twins).Message);
        var noManifest = Pkg.Build(dir["nomanifest.aaplugin"], Pkg.Manifest());
        // With manifest.json deleted, the zip is reported as not a plugin, a different problem
        // from a damaged one.
        using (var zip = ZipFile.Open(noManifest, ZipArchiveMode.Update)) zip.GetEntry("manifest.json")!.Delete();
        Assert.Equal(PackageProblem.NotAPlugin, Refused(noManifest).Problem);
        // The manifest's compressed data is broken, so inflating it fails: a damaged package.
        var broken = File.ReadAllBytes(Pkg.Build(dir["broken.aaplugin"], Pkg.Manifest()));
        // manifest.json is the first entry Pkg.Build writes. Skipping its local header, whose
        // length grows with the two 16-bit fields read here, lands on the first byte of its
        // compressed data.
        broken[30 + BitConverter.ToUInt16(broken, 26) + BitConverter.ToUInt16(broken, 28)] = 0xFF;
        File.WriteAllBytes(dir["broken.aaplugin"], broken);
        Assert.Equal(PackageProblem.Damaged, Refused(dir["broken.aaplugin"]).Problem);

        // Its central directory claims 2 GiB for the last file: refused on the declared size, before any inflating.
        var bomb = File.ReadAllBytes(Pkg.Build(dir["bomb.aaplugin"], Pkg.Manifest(), null, ("data.bin", [0])));
        // The last central directory record belongs to data.bin, the last entry written. Only its
        // declared size is overwritten; the stored bytes stay tiny.
        BitConverter.TryWriteBytes(bomb.AsSpan(bomb.AsSpan().LastIndexOf("PK\x01\x02"u8) + 24), int.MaxValue);
        File.WriteAllBytes(dir["bomb.aaplugin"], bomb);
        Assert.Equal("The package is too large.", Refused(dir["bomb.aaplugin"]).Message);
    }
}

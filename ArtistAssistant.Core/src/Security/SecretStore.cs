/*
 * Stores named secrets in one JSON file that maps each name to base64 text of DPAPI-protected
 * UTF-8 bytes. Get reads the whole file and decrypts one entry. Set reads the file, changes or
 * removes one entry, and writes the whole map back through a temporary file. Read treats a missing
 * file, JSON null or unparsable JSON as an empty map. Run does the native work for both
 * directions: it pins the input and entropy buffers, calls crypt32 with UI forbidden, copies the
 * result into a managed array and frees the native buffer.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ArtistAssistant.Core.Security;

/// <summary>
/// Encrypted-at-rest storage for plugin secrets. DPAPI `CurrentUser` scope: the
/// file is unreadable from any other account or machine.
/// </summary>
public sealed class SecretStore
{
    // A constant "entropy" value scopes decryption to this app. Not a secret by itself.
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("ArtistAssistant6.PluginSecret");

    private readonly string _file;

    public SecretStore(string file)
        => _file = file;

    public string? Get(string name)
    {
        // An unknown name returns null, and so does a value that is not valid base64 or fails to
        // decrypt, for example one written under another account.
        if (!Read().TryGetValue(name, out var encoded)) return null;
        try { return Encoding.UTF8.GetString(Unprotect(Convert.FromBase64String(encoded))); }
        catch (Exception ex) when (ex is FormatException or CryptographicException) { return null; }
    }

    public void Set(string name, string? value)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(name);
        var entries = Read();
        // A null or empty value deletes the entry, so an empty secret cannot be stored and Get
        // returns null for it.
        if (string.IsNullOrEmpty(value)) entries.Remove(name);
        else entries[name] = Convert.ToBase64String(Protect(Encoding.UTF8.GetBytes(value)));

        // The map is written to a .tmp sibling and then moved over the target in one step, so an
        // interrupted write leaves the previous file in place.
        Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
        File.WriteAllText(_file + ".tmp", JsonSerializer.Serialize(entries));
        File.Move(_file + ".tmp", _file, overwrite: true);
    }

    private Dictionary<string, string> Read()
    {
        try
        {
            return File.Exists(_file)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) ?? []
                : [];
        }
        catch (JsonException) { return []; }
    }

    private static byte[] Protect(byte[] data) => Run(data, protect: true);
    private static byte[] Unprotect(byte[] data) => Run(data, protect: false);

    private static byte[] Run(byte[] data, bool protect)
    {
        // Pinning stops the garbage collector from moving the arrays while native code reads them
        // through raw addresses.
        var dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
        var entropyHandle = GCHandle.Alloc(Entropy, GCHandleType.Pinned);
        try
        {
            var input = new DataBlob { Size = data.Length, Data = dataHandle.AddrOfPinnedObject() };
            var scope = new DataBlob { Size = Entropy.Length, Data = entropyHandle.AddrOfPinnedObject() };
            var ok = protect
                ? CryptProtectData(ref input, null, ref scope, IntPtr.Zero, IntPtr.Zero, CryptProtectUiForbidden, out var output)
                : CryptUnprotectData(ref input, IntPtr.Zero, ref scope, IntPtr.Zero, IntPtr.Zero, CryptProtectUiForbidden, out output);
            // The output buffer is only read and freed after the call succeeds.
            if (!ok) throw new CryptographicException($"DPAPI error {Marshal.GetLastWin32Error()}");

            try
            {
                var result = new byte[output.Size];
                Marshal.Copy(output.Data, result, 0, output.Size);
                return result;
            }
            finally
            {
                // The native call allocates the output buffer; this frees it even if the copy
                // throws.
                LocalFree(output.Data);
            }
        }
        finally
        {
            dataHandle.Free();
            entropyHandle.Free();
        }
    }

    /// <summary>
    /// Sequential layout matches the native blob: a 32-bit byte count followed by a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct DataBlob
    {
        public int Size;
        public IntPtr Data;
    }

    /// <summary>
    /// With this flag the call fails rather than showing any prompt.
    /// </summary>
    private const int CryptProtectUiForbidden = 0x1;

    [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CryptProtectData(
        ref DataBlob input, string? description, ref DataBlob entropy,
        IntPtr reserved, IntPtr prompt, int flags, out DataBlob output);

    [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CryptUnprotectData(
        ref DataBlob input, IntPtr description, ref DataBlob entropy,
        IntPtr reserved, IntPtr prompt, int flags, out DataBlob output);

    [DllImport("kernel32.dll")]
    private static extern IntPtr LocalFree(IntPtr memory);
}

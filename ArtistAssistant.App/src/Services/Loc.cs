using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Windows.ApplicationModel.Resources;

namespace ArtistAssistant.App.Services;

/// <summary>The app's own strings (Strings/en-US/Resources.resw). Unlike a plugin's strings, a key with
/// no value, or resources that can't be loaded, comes back as the key itself. Off Windows (the tests) there are
/// no resources to load, and no WinRT to ask.</summary>
public static class Loc
{
    private static readonly ResourceLoader? Loader = OperatingSystem.IsWindows() ? CreateLoader() : null;

    public static string Get(string key)
    {
        string? value;
        // GetString throws for a key the resources don't hold (ERROR_MRM_NAMED_RESOURCE_NOT_FOUND).
        try { value = Loader?.GetString(key); }
        catch (COMException ex) when (ex.HResult == unchecked((int)0x80073B17)) { value = null; }
        return string.IsNullOrEmpty(value) ? key : value;
    }

    public static string Format(string key, params object[] args)
        => string.Format(CultureInfo.CurrentCulture, Get(key), args);

    private static ResourceLoader? CreateLoader()
    {
        try { return new ResourceLoader(); }
        catch (Exception) { return null; }
    }
}

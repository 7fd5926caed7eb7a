namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// Which assemblies the host already provides when a plugin starts.
///
/// <para>
/// <see cref="IsShared"/> decides by assembly name; <see cref="IsHostFile"/> applies
/// that rule, plus a few more names, to a package's file list.
/// </para>
/// </summary>
public static class HostProvidedAssemblies
{
    public static bool IsShared(string assemblyName) =>
        assemblyName is
            "ArtistAssistant.Sdk"
            or "WinRT.Runtime"
            or "Microsoft.WinUI"
            or "Microsoft.Windows.SDK.NET" ||
        assemblyName.StartsWith("Microsoft.WindowsAppRuntime", StringComparison.OrdinalIgnoreCase) ||
        (assemblyName.StartsWith("Microsoft.", StringComparison.Ordinal) && assemblyName.EndsWith(".Projection", StringComparison.Ordinal)) ||
        assemblyName.StartsWith("Microsoft.Web.WebView2", StringComparison.Ordinal) ||
        assemblyName.StartsWith("CommunityToolkit.", StringComparison.Ordinal) ||
        assemblyName.StartsWith("Microsoft.Extensions.", StringComparison.Ordinal) && assemblyName.EndsWith(".Abstractions", StringComparison.Ordinal);

    /// <summary>Whether a file in a package is one the host provides itself.</summary>
    public static bool IsHostFile(string fileName)
    {
        // Only the file name counts, so a host file matches wherever it sits in the package.
        var name = Path.GetFileName(fileName);

        if (name.EndsWith(".runtimeconfig.json", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (name.Equals("WebView2Loader.dll", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Names on the extra lists below count only as package files; IsShared by assembly name
        // does not include them.
        if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".winmd", StringComparison.OrdinalIgnoreCase))
        {
            var assembly = Path.GetFileNameWithoutExtension(name);
            return IsShared(assembly) ||
                   assembly.StartsWith("Microsoft.Windows.", StringComparison.OrdinalIgnoreCase) ||
                   assembly.StartsWith("Microsoft.ML.", StringComparison.OrdinalIgnoreCase) ||
                   assembly.Equals("System.Numerics.Tensors", StringComparison.OrdinalIgnoreCase) ||
                   assembly.Equals("Microsoft.ui.xaml", StringComparison.OrdinalIgnoreCase) ||
                   assembly.Equals("WinUIEdit", StringComparison.OrdinalIgnoreCase);
        }

        // Localised resource files are treated as host files whatever their name.
        return name.EndsWith(".mui", StringComparison.OrdinalIgnoreCase);
    }
}

using System.Runtime.InteropServices;
using Microsoft.Win32;
using Windows.Win32;
using Windows.Win32.UI.Shell;

namespace ArtistAssistant.App.Services;

/// <summary>
/// Registers AA6 as an <c>.aaplugin</c> handler for the current user. Per-user only (HKCU), and
/// <see cref="Unregister"/> takes the registration back out again.
/// </summary>
public static class ShellIntegration
{
    public const string ProgId = "ArtistAssistant6.Plugin";
    private const string ClassesKey = @"Software\Classes";

    public static void Register()
    {
        var exe = Environment.ProcessPath;
        // Without a process path there is nothing to point the command or icon at, so nothing is
        // written at all.
        if (exe is null) return;
        using var classes = Registry.CurrentUser.CreateSubKey(ClassesKey)!;

        using (var ext = classes.CreateSubKey(StartupOptions.PluginExtension)!)
        {
            // The extension's default value names the ProgId, making AA6 the handler for the file
            // type.
            ext.SetValue("", ProgId);
            using var offer = ext.CreateSubKey("OpenWithProgids")!;
            // An empty value of kind None is enough; only the value's name lists AA6 under Open
            // with.
            offer.SetValue(ProgId, Array.Empty<byte>(), RegistryValueKind.None);
        }

        using (var prog = classes.CreateSubKey(ProgId)!)
        {
            // With no localized type name the default is left unwritten instead of failing the
            // registration.
            if (TypeName() is { } name) prog.SetValue("", name);
            using (var icon = prog.CreateSubKey("DefaultIcon")!) icon.SetValue("", $"\"{exe}\",0");
            using var command = prog.CreateSubKey(@"shell\open\command")!;
            // Both the exe and %1 are quoted so paths with spaces arrive as single arguments.
            command.SetValue("", $"\"{exe}\" \"%1\"");
        }

        // Notifies only after every key is written, so Explorer reloads the finished association.
        NotifyAssociationsChanged();
        // Start with Windows value must name the *current* exe, or a reinstall later orphans it.
        StartWithWindows.RefreshIfPresent(exe);
    }

    public static void Unregister()
    {
        try
        {
            using var classes = Registry.CurrentUser.OpenSubKey(ClassesKey, writable: true);
            if (classes != null)
            {
                // The ProgId tree goes first; throwOnMissingSubKey false makes a second Unregister
                // harmless.
                classes.DeleteSubKeyTree(ProgId, throwOnMissingSubKey: false);
                using var ext = classes.OpenSubKey(StartupOptions.PluginExtension, writable: true);
                if (ext != null)
                {
                    using (var owp = ext.OpenSubKey("OpenWithProgids", writable: true))
                        owp?.DeleteValue(ProgId, throwOnMissingValue: false);
                    // Only remove a default that still points at us; another handler may have taken it.
                    if (ext.GetValue("") as string == ProgId) ext.DeleteValue("", throwOnMissingValue: false);
                }
                // We may have created the extension key wholesale. Take it back only when it holds
                // nothing worth keeping — another application's association must survive us.
                using (var check = classes.OpenSubKey(StartupOptions.PluginExtension))
                {
                    // Deletes the extension key only when it has no values and no subkeys other
                    // than an empty OpenWithProgids.
                    if (check is { ValueCount: 0 } && check.GetSubKeyNames().All(n => n == "OpenWithProgids" && check.OpenSubKey(n)?.ValueCount == 0))
                        classes.DeleteSubKeyTree(StartupOptions.PluginExtension, throwOnMissingSubKey: false);
                }
            }
            NotifyAssociationsChanged();
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or System.Security.SecurityException or IOException)
        { /* A stuck registration must not abort the rest of the cleanup. */ }

        // Runs outside the try above, so a registry failure there still removes the Run value.
        StartWithWindows.Remove();
        // Any failure here is swallowed; unregistering notifications is best effort.
        try { Microsoft.Windows.AppNotifications.AppNotificationManager.Default.UnregisterAll(); } catch (Exception) { }
    }

    public static string? RegisteredOpenCommand()
    {
        using var key = Registry.CurrentUser.OpenSubKey(ClassesKey + @"\" + ProgId + @"\shell\open\command");
        return key?.GetValue("") as string;
    }

    private static string? TypeName()
    {
        // Any lookup failure yields null, and the type name is then skipped.
        try { return Loc.Get("FileType_Plugin"); } catch (Exception) { return null; }
    }

    // SHChangeNotify is load-bearing: without it an open Explorer keeps the stale icon and verbs.
    private static unsafe void NotifyAssociationsChanged() =>
        PInvoke.SHChangeNotify(SHCNE_ID.SHCNE_ASSOCCHANGED, SHCNF_FLAGS.SHCNF_IDLIST, null, null);
}

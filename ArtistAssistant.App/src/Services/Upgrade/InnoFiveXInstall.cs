using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace ArtistAssistant.App.Services.Upgrade;

/// <summary>
/// The previous generation's Inno Setup install, found through its uninstall entry in the
/// registry and removed with its own uninstaller.
/// </summary>
public sealed class InnoFiveXInstall : IFiveXInstall
{
    private const string UninstallKey =
        @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{D52A1091-BF7C-4C79-B8E2-8C9AFABE15A8}_is1";

    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string RunValue = "Artist Assistant";

    private readonly ILogger _logger;

    public InnoFiveXInstall(ILogger logger) { _logger = logger; }

    /// <summary>
    /// The install folder as the uninstaller's own record gives it. Only the folder this
    /// generation's installer always uses is accepted, and only while it still holds the
    /// program; anything else counts as no install.
    /// </summary>
    private static string? Folder
    {
        get
        {
            using var key = Registry.CurrentUser.OpenSubKey(UninstallKey);
            // A missing key or a non-string InstallLocation both count as no install.
            if (key?.GetValue("InstallLocation") is not string value)
            {
                return null;
            }

            var folder = Path.GetFullPath(value).TrimEnd('\\');
            // The recorded location must match the fixed folder and still hold the program file,
            // so a stale or redirected entry is ignored.
            return string.Equals(folder, ExpectedFolder, StringComparison.OrdinalIgnoreCase)
                && File.Exists(Path.Combine(folder, "ArtistAssistant.exe"))
                    ? folder
                    : null;
        }
    }

    /// <summary>Where this generation's installer always installs — never an argument or an override.</summary>
    private static string ExpectedFolder => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Programs",
        RunValue);

    public bool IsInstalled => Folder is not null;

    /// <summary>Whether a copy of the program is running out of the installed folder.</summary>
    public bool IsRunning
    {
        get
        {
            var folder = Folder;
            return folder is not null && Running(folder);
        }
    }

    /// <summary>
    /// Removal is allowed only when the app-wide switch allows it, independent of whether an
    /// install is found.
    /// </summary>
    public bool CanRemove => AppInfo.FiveXRemoval;

    /// <summary>
    /// Whether anything is running out of <paramref name="folder"/> but this one process.
    /// </summary>
    internal static bool Running(string folder)
    {
        foreach (var process in Process.GetProcessesByName("ArtistAssistant"))
        {
            using (process)
            {
                try
                {
                    // The current process is skipped, and a folder separator is appended so a
                    // sibling folder sharing the same prefix does not match.
                    if (process.Id != Environment.ProcessId &&
                        process.MainModule?.FileName is { } module &&
                        module.StartsWith(folder + '\\', StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                catch (Exception ex) when (ex is Win32Exception or InvalidOperationException)
                {
                    // exited between the list and this read, or not ours to inspect — either
                    // way it is not one of the copies this folder is about
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs the install's own uninstaller silently and waits for the program file to go.
    /// </summary>
    public async Task<bool> UninstallAsync(CancellationToken cancellationToken)
    {
        // Decide before running anything.
        if (!CanRemove)
        {
            return false;
        }

        // No install found counts as already removed.
        var folder = Folder;
        if (folder is null)
        {
            return true;
        }

        var uninstaller = Path.Combine(folder, "unins000.exe");
        if (!File.Exists(uninstaller))
        {
            return false;
        }

        _logger.LogInformation("Removing Artist Assistant 5 ({Uninstaller})", uninstaller);
        var start = new ProcessStartInfo(uninstaller, "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART")
        {
            UseShellExecute = false,
        };
        using (var process = Process.Start(start))
        {
            if (process is not null)
            {
                // Cancellation stops the wait but not the uninstaller itself.
                await process.WaitForExitAsync(cancellationToken);
            }
        }

        // unins000 may return while it is still deleting, so wait up to two minutes for
        // the program file to disappear.
        for (var i = 0; i < 240 && File.Exists(Path.Combine(folder, "ArtistAssistant.exe")); i++)
        {
            await Task.Delay(500, cancellationToken);
        }

        var gone = !File.Exists(Path.Combine(folder, "ArtistAssistant.exe"));
        if (gone)
        {
            // The Run value is only removed once the program file is gone, so a failed uninstall
            // keeps its autostart entry.
            RemoveRunValue(folder);
        }

        _logger.LogInformation("Artist Assistant 5 removed: {Gone}", gone);
        return gone;
    }

    /// <summary>
    /// Removes the autostart Run value when it still points into the removed folder.
    /// </summary>
    private void RemoveRunValue(string folder)
    {
        using var key = Registry.CurrentUser.OpenSubKey(RunKey, writable: true);
        // Only a value that still mentions the removed folder is deleted, leaving an autostart
        // entry pointing elsewhere untouched.
        if (key?.GetValue(RunValue) is string path &&
            path.Contains(folder, StringComparison.OrdinalIgnoreCase))
        {
            key.DeleteValue(RunValue, throwOnMissingValue: false);
            _logger.LogInformation("Removed Artist Assistant 5's Run value");
        }
    }
}

using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Services.Upgrade;

/// <summary>
/// A stand-in for the previous generation's install, for testing.
///
/// <para>
/// Selected at process start by the <c>AA_FIVEX_INSTALL</c> environment variable, which names
/// the folder whose marker files stand for the install's state. It is used only when the data
/// folder is not the default one; otherwise the real Inno install is used.
/// </para>
///
/// <para>
/// It never runs an uninstaller: removal deletes <c>installed.txt</c> and writes
/// <c>removed.txt</c>.
/// </para>
/// </summary>
public sealed class StandInFiveXInstall : IFiveXInstall
{
    private readonly string _folder;
    private readonly ILogger _logger;

    public StandInFiveXInstall(string folder, ILogger logger)
    {
        _folder = folder;
        _logger = logger;
    }

    /// <summary>
    /// Each state is read from its marker file on every access, so a test can change state while
    /// the app runs.
    /// </summary>
    public bool IsInstalled => File.Exists(Path.Combine(_folder, "installed.txt"));

    /// <summary><c>running.txt</c> stands for a copy that is still running.</summary>
    public bool IsRunning => File.Exists(Path.Combine(_folder, "running.txt"));

    /// <summary>
    /// Present keep.txt blocks removal, matching a real install whose removal is not allowed.
    /// </summary>
    public bool CanRemove => !File.Exists(Path.Combine(_folder, "keep.txt"));

    public async Task<bool> UninstallAsync(CancellationToken cancellationToken)
    {
        // keep.txt refuses removal.
        if (!CanRemove)
        {
            return false;
        }

        // Long enough to read "removing…" before "removed".
        await Task.Delay(600, cancellationToken);

        // installed.txt is deleted before removed.txt is written, so a cancelled write still
        // leaves the install reported as gone.
        File.Delete(Path.Combine(_folder, "installed.txt"));
        await File.WriteAllTextAsync(
            Path.Combine(_folder, "removed.txt"),
            DateTimeOffset.Now.ToString("o"),
            cancellationToken);

        _logger.LogInformation("Stand-in Artist Assistant 5 removed");
        return true;
    }
}

namespace ArtistAssistant.App.Services.Upgrade;

/// <summary>The install that is always entitled to remove nothing.</summary>
public sealed class NoFiveXInstall : IFiveXInstall
{
    public bool IsInstalled => false;

    public bool IsRunning => false;

    public bool CanRemove => false;

    /// <summary>
    /// Reports success because there is never anything to remove, so callers see nothing left
    /// behind.
    /// </summary>
    public Task<bool> UninstallAsync(CancellationToken cancellationToken) => Task.FromResult(true);
}

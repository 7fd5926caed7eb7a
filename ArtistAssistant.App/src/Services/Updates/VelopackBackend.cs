using Velopack;
using Velopack.Locators;

namespace ArtistAssistant.App.Services.Updates;

/// <summary>Velopack-backed updater. Works only when the app is installed by Velopack
/// *and* a feed is configured for this build; otherwise the check is skipped cleanly.</summary>
public sealed class VelopackBackend : IUpdateBackend
{
    private readonly string _feed;
    private readonly Func<bool> _beta;
    private readonly UpdateManager _manager;
    private UpdateManager _checked;
    private UpdateInfo _update;

    /// <param name="beta">Whether the Beta channel is wanted *now* — per-check rather than at
    /// construction, because it is a setting the user changes while the app is running.</param>
    public VelopackBackend(string feed, Func<bool> beta = null)
    {
        // With no delegate given, every check uses the stable channel.
        _beta = beta ?? (() => false);
        if (feed is null)
        {
            return;
        }

        _feed = feed;

        // A manager that is not installed is dropped, which makes IsSupported false and every
        // other call do nothing.
        var manager = new UpdateManager(feed);
        if (manager.IsInstalled)
        {
            _manager = manager;
        }
    }

    public bool IsSupported => _manager is not null;

    public string PendingVersion => _manager?.UpdatePendingRestart?.Version.ToString();

    public async Task<string> CheckAsync(CancellationToken cancellationToken)
    {
        if (_manager is null)
        {
            return null;
        }

        bool wantsBeta = _beta();

        // A new manager on each check, so a channel changed while the app is running takes effect
        // on the next check.
        _checked = new UpdateManager(_feed, new UpdateOptions
        {
            ExplicitChannel = wantsBeta ? "beta" : "win",
            // Leaving beta has to be allowed to move backwards, onto the stable line.
            AllowVersionDowngrade = !wantsBeta
        });

        // WaitAsync only stops the wait on cancellation; the check itself keeps running.
        _update = await _checked.CheckForUpdatesAsync().WaitAsync(cancellationToken);
        return _update?.TargetFullRelease.Version.ToString();
    }

    public async Task DownloadAsync(Action<int> progress, CancellationToken cancellationToken)
    {
        // Nothing is downloaded until a check has found a release.
        if (_checked is null || _update is null)
        {
            return;
        }

        await _checked.DownloadUpdatesAsync(_update, progress, cancellationToken);
    }

    public void ApplyOnExit()
    {
        if (_manager is null)
        {
            return;
        }

        // What the download queued, or else the release the last check found.
        VelopackAsset target = _manager.UpdatePendingRestart ?? _update?.TargetFullRelease;
        if (target is null)
        {
            return;
        }

        // Applies only after this process exits, then restarts the app with no prompt.
        _manager.WaitExitThenApplyUpdates(target, silent: true, restart: true);
    }
}

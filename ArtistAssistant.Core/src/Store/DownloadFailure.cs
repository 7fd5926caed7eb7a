namespace ArtistAssistant.Core.Store;

/// <summary>
/// Why a download failed — the one place that can spell the reason
/// out in what the person will read.
/// </summary>
public enum DownloadFailure
{
    /// <summary>
    /// None is zero, so the default value means no failure.
    /// </summary>
    None,
    Network,
    Damaged,
    NoSpace,
    Cancelled,
    NeedsNewerApp,
}

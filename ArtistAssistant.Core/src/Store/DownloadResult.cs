using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Store;

/// <summary>How a download came out: the package on success, else the failure and what it needs.</summary>
public sealed class DownloadResult(
    DownloadFailure failure, PluginPackage? package, long neededBytes = 0, string? drive = null, string? message = null)
{
    public DownloadFailure Failure { get; } = failure;
    public PluginPackage? Package { get; } = package;

    /// <summary>The free space a NoSpace failure needed, on <see cref="Drive"/>.</summary>
    public long NeededBytes { get; } = neededBytes;
    public string? Drive { get; } = drive;
    public string? Message { get; } = message;
}

/// <summary>Bytes received of the catalog's size.</summary>
public readonly record struct DownloadProgress(long Received, long Total)
{
    public double Fraction => Total > 0 ? Math.Min(1, (double)Received / Total) : 0;
}

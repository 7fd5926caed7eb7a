namespace ArtistAssistant.App.Plugins;

/// <summary>
/// Result of a legacy import: a summary, an error, or a cancellation.
/// </summary>
public sealed record LegacyImportResult(string? Summary, Exception? Error, bool WasCancelled = false)
{
    /// <summary>
    /// Shared instances; records compare by value, so a fresh new(null, null) equals Nothing.
    /// </summary>
    public static readonly LegacyImportResult Nothing = new(null, null);
    public static readonly LegacyImportResult Cancelled = new(null, null, true);
}

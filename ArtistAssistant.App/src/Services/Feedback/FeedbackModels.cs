using ArtistAssistant.Core.Notifications;
using ArtistAssistant.Sdk;
using Microsoft.UI.Xaml.Media;

namespace ArtistAssistant.App.Services.Feedback;

public sealed class ToastModel
{
    /// <summary>
    /// Each instance gets a new Guid, so two toasts with identical text can still be told apart.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
    public required Severity Severity { get; init; }
    public required string Title { get; init; }
    public string? Message { get; init; }
    public FeedbackAction? Action { get; init; }
    /// <summary>
    /// Derived from Severity alone, so only Error toasts persist; every other severity is
    /// transient.
    /// </summary>
    public bool Persistent => Severity == Severity.Error; // errors stay until dismissed
}

public sealed class BannerModel
{
    public required BannerKind Kind { get; init; }
    public required Severity Severity { get; init; }
    public required string Title { get; init; }
    public required string Message { get; init; }
    public required IReadOnlyList<(string Label, bool Primary, Action? Run)> Buttons { get; init; }
}

public sealed class PageInfoBarModel
{
    /// <summary>
    /// Generated per instance, so identical content from two creations yields two distinct ids.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
    public required string PageKey { get; init; }
    public required Severity Severity { get; init; }
    public required string Title { get; init; }
    public string? Message { get; init; }
    public FeedbackAction? Action { get; init; }
    /// <summary>Further per-fault actions when this page-local item speaks for several sub-plugin faults at once
    /// (e.g. Plugins ▸ Installed aggregating one fault per broken plugin, each with its own Details / Copy details). `Action` stays the
    /// primary; these are rendered inline by <see cref="MainWindow"/>'s generic InfoBar apply.</summary>
    public IReadOnlyList<FeedbackAction> MoreActions { get; init; } = [];
}

/// <summary>The Severity → token/icon mapping: every surface reads colour/icon from here and never
/// hardcodes either, so all surfaces share exactly the same tokens.</summary>
public static class SeverityMap
{
    /// <summary>
    /// A plain numeric cast in both directions, so it holds only while Severity and
    /// NotificationSeverity keep the same values for the same members; reordering either enum
    /// silently remaps severities.
    /// </summary>
    public static NotificationSeverity ToRecord(this Severity s) => (NotificationSeverity)s;
    public static Severity ToSdk(this NotificationSeverity s) => (Severity)s;

    /// <summary>Resource keys (text/background/border) + a Fluent glyph, never a literal colour.</summary>
    public static (string Foreground, string Background, string Border, string Glyph) Tokens(Severity s) => s switch
    {
        Severity.Error   => ("AAErrorBrush", "AAErrorBackgroundBrush", "AAErrorBorderBrush", "\uE711"),
        Severity.Success => ("AASuccessBrush", "AASuccessBackgroundBrush", "AASuccessBorderBrush", "\uE73E"),
        Severity.Warning => ("AAWarningBrush", "AAWarningBackgroundBrush", "AAWarningBorderBrush", "!"),
        _                => ("AAInfoBrush", "AAInfoBackgroundBrush", "AAInfoBorderBrush", "i"),
    };
}

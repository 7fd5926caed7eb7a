using Microsoft.UI.Xaml;

namespace ArtistAssistant.App.Services.Feedback;

/// <summary>
/// Buttons close the dialog unless ClosesDialog is false; Run is optional, so a button may only
/// report its Id.
/// </summary>
public sealed record DialogButton(string Id, string Label, DialogButtonKind Kind = DialogButtonKind.Normal,
    bool ClosesDialog = true, Action? Run = null, bool Disabled = false);

/// <summary>A dialog's buttons are chosen by the caller, never a fixed OK/Cancel pair. `Content`
/// (when set) REPLACES the built-in body TextBlock/link entirely — the escape hatch for the few dialogs whose
/// body isn't message+link (the missing-requirements' checkbox list, the web viewer's three-row info, New
/// Project's folder-name + preview rows). `Body` being null is fine when `Content` is set. `FocusContent` is
/// an alternative to `FocusButtonId`, for the rare dialog whose first focus target is inside `Content`
/// itself (New Project: the name TextBox).</summary>
public sealed record DialogSpec(string Title, string? Body = null,
    IReadOnlyList<DialogButton>? Buttons = null, string? Details = null,
    string? LinkLabel = null, Action? LinkRun = null,
    UIElement? Content = null, bool AllowEscape = true, string? FocusButtonId = null,
    double? Width = null, Func<bool>? OnEscape = null, bool FocusContent = false);

/// <summary>`ButtonId` is the `DialogButton.Id` the caller chose, or null when the dialog was dismissed with
/// no button chosen (Escape/scrim on an `AllowEscape` dialog). A callback-driven dialog could just ignore
/// this; the async one exists so a wizard can `await` it.</summary>
public sealed record DialogResult(string? ButtonId)
{
    /// <summary>
    /// True only for a dismissal with no button chosen, never for a button the caller defined.
    /// </summary>
    public bool Cancelled => ButtonId == null;
}

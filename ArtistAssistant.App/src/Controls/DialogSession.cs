using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.Controls;
using H.NotifyIcon;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using ArtistAssistant.App.Services.Feedback;
using U = Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.App.Controls;

/// <summary>
/// Open modal dialog built from a <see cref="DialogSpec"/>. Content can be rebuilt while open
/// (also when switching between narrow and wide layout); the result id passed to Close is
/// reported through <see cref="Completion"/>.
/// </summary>
public sealed class DialogSession
{
    internal DialogSession(ContentDialog dialog, bool narrow)
    {
        Dialog = dialog;
        _narrow = narrow;
    }

    public ContentDialog Dialog { get; }
    public DialogSpec Spec { get; private set; } = new("", null);
    public Task<DialogResult> Completion => _completion.Task;
    public bool IsClosed => _completion.Task.IsCompleted;

    internal bool ClosingByButton { get; private set; }

    private readonly TaskCompletionSource<DialogResult> _completion = new();
    private bool _narrow;
    private Button? _focus;
    private string? _result;

    /// <summary>Replace content with a layout built from <paramref name="spec"/>; refocuses the default button when already loaded.</summary>
    public void Update(DialogSpec spec)
    {
        // Once the completion is set, the session ignores updates so a closed dialog's content is
        // not rebuilt.
        if (IsClosed) return;
        Spec = spec;
        Dialog.Content = DialogPresenter.BuildLayout(spec, this, _narrow, out _focus);
        // Focusing before load would target an element not yet in the visual tree, so an unloaded
        // dialog keeps its focus target until FocusDefault is called later.
        if (Dialog.IsLoaded) FocusDefault();
    }

    internal void Relayout(bool narrow)
    {
        // Rebuilding only on an actual change between narrow and wide avoids replacing content,
        // and losing focus, on every size notification.
        if (narrow == _narrow || IsClosed) return;
        _narrow = narrow;
        Update(Spec);
    }

    public void Close(string resultId)
    {
        if (IsClosed) return;
        // The result id is stored before Hide, so Complete reports the button's id. If the dialog
        // closes any other way, _result stays null.
        _result = resultId;
        // This flag marks the hide as button-initiated, so the closing logic can tell it apart
        // from other dismissals.
        ClosingByButton = true;
        Dialog.Hide();
    }

    internal void FocusDefault() => _focus?.Focus(FocusState.Programmatic);

    /// <summary>
    /// TrySetResult makes repeated completion harmless; only the first call sets the result.
    /// </summary>
    internal void Complete() => _completion.TrySetResult(new DialogResult(_result));
}

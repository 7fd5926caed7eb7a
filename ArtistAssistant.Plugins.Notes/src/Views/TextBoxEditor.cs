using ArtistAssistant.Plugins.Notes.Model;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.System;
using Windows.UI.Core;

namespace ArtistAssistant.Plugins.Notes.Views;

/// <summary>The <see cref="IEditorSurface"/> over a plain TextBox: its own undo stack, CR line breaks.</summary>
public sealed class TextBoxEditor : IEditorSurface
{
    private readonly TextBox _box;
    // The text last loaded or reported: TextChanged arrives late, so a Load must not read as an edit.
    private string _seen = "";

    public TextBoxEditor(Style? style)
    {
        _box = new TextBox { Style = style, AcceptsReturn = true };
        _box.TextChanged += (_, _) =>
        {
            if (_box.Text == _seen) return;
            _seen = _box.Text;
            TextChanged?.Invoke(this, EventArgs.Empty);
        };
        _box.SelectionChanged += (_, _) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        // Handled events too: the TextBox's scroller takes the wheel before it bubbles.
        _box.AddHandler(UIElement.PointerWheelChangedEvent, new PointerEventHandler((_, e) =>
        {
            if (!InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Control).HasFlag(CoreVirtualKeyStates.Down)) return;
            int delta = e.GetCurrentPoint(_box).Properties.MouseWheelDelta;
            if (delta == 0) return;
            e.Handled = true;
            ZoomRequested?.Invoke(this, Math.Sign(delta));
        }), true);
    }

    public FrameworkElement Element => _box;
    public string Text => _box.Text;
    public int SelectionStart => _box.SelectionStart;
    public int SelectionLength => _box.SelectionLength;
    public bool CanUndo => _box.CanUndo;
    public bool CanRedo => _box.CanRedo;

    public void Load(string text, int caret)
    {
        _box.Text = text;
        _seen = _box.Text;
        Select(Math.Clamp(caret, 0, _seen.Length), 0);
    }

    public void ReplaceSelection(string text) => _box.SelectedText = text;
    public void Select(int start, int length) => _box.Select(start, length);
    public void SelectAll() => _box.SelectAll();
    public void Undo() => _box.Undo();
    public void Redo() => _box.Redo();
    public void Cut() => _box.CutSelectionToClipboard();
    public void Copy() => _box.CopySelectionToClipboard();
    public void Paste() => _box.PasteFromClipboard();
    public void FocusEditor() => _box.Focus(FocusState.Programmatic);

    public void Apply(NotesOptions options, int zoom)
    {
        _box.FontFamily = new FontFamily(options.Mono ? "Cascadia Mono, Consolas" : "Segoe UI Variable Text, Segoe UI");
        _box.FontSize = options.FontSize * zoom / 100d;
        _box.TextWrapping = options.WordWrap ? TextWrapping.Wrap : TextWrapping.NoWrap;
        _box.IsSpellCheckEnabled = options.SpellCheck;
        ScrollViewer.SetHorizontalScrollBarVisibility(_box, options.WordWrap ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto);
    }

    public event EventHandler? TextChanged;
    public event EventHandler? SelectionChanged;
    public event EventHandler<int>? ZoomRequested;
}

using ArtistAssistant.Plugins.Notes.Model;
using Microsoft.UI.Xaml;

namespace ArtistAssistant.Plugins.Notes.Views;

/// <summary>
/// The Notes view layer's whole surface contract: everything Windows reaches the editor through — the document,
/// the selection, the editorial ops, focus, events and the per-window display options. Swapping the editing engine
/// means implementing this one interface.
/// Ops ARE the undo boundary: each one puts the engine's pre-op state on the native undo stack, so Ctrl+Z undoes
/// whole ops and the dirty state stays right across Undo/Redo.
/// </summary>
public interface IEditorSurface
{
    FrameworkElement Element { get; }
    /// <summary>
    /// Dirty state and saving compare against this value, so it must reflect undo and redo.
    /// </summary>
    string Text { get; }                     // the content that is saved and diffed
    int SelectionStart { get; }
    int SelectionLength { get; }
    bool CanUndo { get; }
    bool CanRedo { get; }

    /// <summary>
    /// Replaces the whole buffer at once, unlike ReplaceSelection, which makes a single undoable
    /// edit.
    /// </summary>
    void Load(string text, int caret);       // wholesale; scrolls the caret into view
    void ReplaceSelection(string text);      // one undoable edit
    void Select(int start, int length);      // range search moves the caret there
    void SelectAll();
    void Undo();
    void Redo();
    void Cut();
    void Copy();
    void Paste();
    void FocusEditor();
    /// <summary>
    /// Applied per window. Zoom is the same percentage that SessionState stores.
    /// </summary>
    void Apply(NotesOptions options, int zoom); // per window — font, zoom, wrap, spell, display

    event EventHandler TextChanged;
    event EventHandler SelectionChanged;
    /// <summary>
    /// Ctrl+wheel only asks for a change of +1 or −1, and the owner picks the new zoom and calls
    /// Apply.
    /// </summary>
    event EventHandler<int> ZoomRequested;   // Ctrl+wheel, delta ±1
}

/*
 * Builds a modal command launcher entirely in code: a full-window scrim, a search box, a scrolling
 * list of command rows and a footer of key hints. Open pulls a fresh catalog from CommandSource,
 * clears the query and shows the panel. Every text change re-runs Match, rebuilds the rows and
 * resets the highlight to the top row. Arrow keys and mouse hover both move the single _selected
 * index, and Enter or a click runs that command. The run records the command's Id at the front of
 * the static Recent list, which puts it first the next time the palette opens with an empty query.
 */
using System.Numerics;
using ArtistAssistant.App.Services;
using ArtistAssistant.Sdk;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Thickness = Microsoft.UI.Xaml.Thickness;

namespace ArtistAssistant.App.Controls;

/// <summary>
/// A VS-Code-style fuzzy command launcher, shown as a centered, shadow-framed panel
/// above a scrim. Reuses the app's <see cref="KeyCaps"/> chips.
/// </summary>
public sealed class CommandPalette : UserControl
{
    /// <summary>
    /// Fixed row height; UpdateSelection's scroll math assumes every row is exactly this tall.
    /// </summary>
    private const double ItemHeight = 40;

    /// <summary>
    /// Commands most-recently run via the palette (MRU order), kept for the session.
    /// </summary>
    private static readonly List<string> Recent = [];

    private readonly Rectangle _scrim;
    private readonly Border _panel;
    private readonly TextBox _input;
    private readonly StackPanel _list;
    private readonly ScrollViewer _scroller;
    private readonly TextBlock _empty;

    /// <summary>
    /// Index into _shown, kept in step with the row Tags. Filter resets it to 0, and the arrow
    /// keys, hover and click change it.
    /// </summary>
    private int _selected;
    /// <summary>
    /// Snapshot of the catalog taken in Open. Filter always matches against this snapshot, not a
    /// live source.
    /// </summary>
    private List<PaletteCommand> _all = [];
    private List<PaletteCommand> _shown = [];

    public CommandPalette()
    {
        var r = Application.Current.Resources;
        Visibility = Visibility.Collapsed;

        // Scrim — pressing outside the panel closes the palette
        _scrim = new Rectangle { Fill = (Brush)r["AAPaletteScrimBrush"] };
        // Marking the press handled keeps it from reaching the content under the overlay.
        _scrim.PointerPressed += (_, e) => { e.Handled = true; Close(); };
        AutomationProperties.SetName(_scrim, Loc.Get("Palette_Close"));

        // Input — borderless, on top of the panel material
        _input = new TextBox
        {
            PlaceholderText = Loc.Get("Palette_Placeholder"),
            BorderThickness = new Thickness(0),
            Background = new SolidColorBrush(Colors.Transparent),
            FontSize = 15,
            VerticalAlignment = VerticalAlignment.Center,
            Padding = new Thickness(0, 6, 0, 6)
        };
        // Suppress the full-width hover/focus band — the panel provides the edges
        foreach (var key in new[] { "TextControlBackgroundPointerOver", "TextControlBackgroundFocused",
            "TextControlBorderBrushFocused", "TextControlBorderBrushPointerOver" })
        {
            // These per-control resource overrides replace the theme's hover and focus brushes for
            // this TextBox only.
            _input.Resources[key] = new SolidColorBrush(Colors.Transparent);
        }
        AutomationProperties.SetName(_input, Loc.Get("Palette_SearchName"));
        _input.TextChanged += (_, _) => Filter();
        // PreviewKeyDown runs before the TextBox handles the key, so Up, Down and Enter move the
        // highlight instead of the caret.
        _input.PreviewKeyDown += OnKey;

        var searchBar = new Grid
        {
            Height = 48,
            Padding = new Thickness(14, 0, 14, 0),
            ColumnSpacing = 10,
            BorderBrush = (Brush)r["AAStrokeControlBrush"],
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
        searchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        searchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        searchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        searchBar.Children.Add(new FontIcon { Glyph = "\uE721", FontSize = 16, Foreground = (Brush)r["AATextTertiaryBrush"] });
        Grid.SetColumn(_input, 1);
        searchBar.Children.Add(_input);
        var escCap = new KeyCaps { Keys = "Esc", VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(escCap, 2);
        searchBar.Children.Add(escCap);

        _list = new StackPanel { Padding = new Thickness(6) };
        AutomationProperties.SetName(_list, Loc.Get("Palette_ListName"));
        _empty = new TextBlock
        {
            Padding = new Thickness(24),
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            Foreground = (Brush)r["AATextTertiaryBrush"],
            Visibility = Visibility.Collapsed
        };
        var resultsArea = new StackPanel { Children = { _list, _empty } };
        _scroller = new ScrollViewer
        {
            Content = resultsArea,
            MaxHeight = 340,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        var footer = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 14,
            Padding = new Thickness(14, 8, 14, 8),
            BorderBrush = (Brush)r["AAStrokeControlBrush"],
            BorderThickness = new Thickness(0, 1, 0, 0)
        };
        footer.Children.Add(Hint("↑ ↓", Loc.Get("Palette_HintMove")));
        footer.Children.Add(Hint("Enter", Loc.Get("Palette_HintRun")));
        footer.Children.Add(Hint("Esc", Loc.Get("Palette_HintClose")));

        var stack = new StackPanel { Children = { searchBar, _scroller, footer } };
        _panel = new Border
        {
            Background = (Brush)r["AACardFillBrush"],
            BorderBrush = (Brush)r["AAStrokeOverlayBrush"],
            BorderThickness = new Thickness(1),
            CornerRadius = (CornerRadius)r["AAOverlayCornerRadius"],
            VerticalAlignment = VerticalAlignment.Top,
            Child = stack,
            // Lifted above the scrim with a theme shadow
            Shadow = new ThemeShadow(),
            Translation = new Vector3(0, 0, 32),
            TabFocusNavigation = KeyboardNavigationMode.Cycle
        };
        AutomationProperties.SetName(_panel, Loc.Get("Palette_Name"));

        // Order matters: the scrim is added first so the panel draws above it and receives its own
        // pointer input.
        Content = new Grid { Children = { _scrim, _panel } };
    }

    public bool IsOpen => Visibility == Visibility.Visible;

    public IReadOnlyList<PaletteCommand> ShownCommands => _shown;

    /// <summary>Supplies the command catalog each time the palette opens.</summary>
    public Func<List<PaletteCommand>>? CommandSource { get; set; }

    /// <summary>
    /// Compact width is the window width minus 8px on each side, with a floor of 200. A 300px
    /// window gives 284, and a 150px window gives 200.
    /// </summary>
    public void Open(Breakpoint breakpoint, double windowWidth)
    {
        // Command registry — frozen for the duration of the palette, which is modal
        _all = CommandSource?.Invoke() ?? [];
        var compact = breakpoint == Breakpoint.Compact;
        _panel.Width = compact ? Math.Max(200, windowWidth - 16
            ) : (double)Application.Current.Resources["AAPaletteWidth"];
        _panel.Margin = new Thickness(compact ? 8 : 0,
            compact ? 8 : 12, compact ? 8 : 0, 0);
        _panel.HorizontalAlignment = compact ? HorizontalAlignment.Stretch : HorizontalAlignment.Center;
        _input.Text = "";
        // Called explicitly so the rows are rebuilt from the freshly fetched catalog, instead of
        // relying on the text reset to raise TextChanged.
        Filter();
        Visibility = Visibility.Visible;
        AnimateIn();
        // Focus is deferred to a later dispatcher turn because the control has only just been made
        // visible and can't take focus while collapsed.
        DispatcherQueue.TryEnqueue(() => _input.Focus(FocusState.Programmatic));
    }

    public void Close()
    {
        // The guard stops a second Close, for example from Escape followed by a scrim press, from
        // raising Closed twice.
        if (!IsOpen) return;
        Visibility = Visibility.Collapsed;
        Closed?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? Closed;

    /// <summary>
    /// True when each character of the query appears in the text in order (case-insensitively).
    /// </summary>
    private static bool IsSubsequence(string query, string text)
    {
        // Greedy match: each text character consumes at most one query character. For "nw" in "New
        // Window", N matches n, then the w in "New" matches w, so the result is true. An empty
        // query returns true.
        var i = 0;
        foreach (var c in text)
        {
            if (i < query.Length && char.ToLowerInvariant(c) == char.ToLowerInvariant(query[i])) i++;
        }
        return i == query.Length;
    }

    /// <summary>
    /// Filters and ranks the catalog. Empty query → catalog order, recently-run commands
    /// first; otherwise case-insensitive substring matches before looser fuzzy matches.
    /// </summary>
    public static List<PaletteCommand> Match(IReadOnlyList<PaletteCommand> all, string query,
        IReadOnlyList<string> recent)
    {
        // Surrounding spaces are ignored, so a query of only spaces takes the empty-query branch.
        var q = query.Trim();
        if (q.Length == 0)
        {
            var catalog = all.ToList();
            var recentList = recent.ToList();
            // Commands not in recent sort after all recent ones via int.MaxValue, and ThenBy keeps
            // catalog order among them. For catalog [A, B, C] and recent [C, A], the result is C,
            // A, B.
            return catalog.OrderBy(c => { var i = recentList.IndexOf(c.Id); return i < 0 ? int.MaxValue : i; })
                .ThenBy(catalog.IndexOf).ToList();
        }

        // Substring hits are ranked by where the match starts, and OrderBy is stable, so ties keep
        // catalog order. For "sa", "Save As" (index 0) comes before "Canvas Save" (index 7).
        var exact = all.Where(c => c.Label.Contains(q, StringComparison.OrdinalIgnoreCase))
            .OrderBy(c => c.Label.IndexOf(q, StringComparison.OrdinalIgnoreCase)).ToList();
        // Commands already in the substring set are removed so no command appears twice. Fuzzy
        // results keep catalog order with no further ranking.
        var fuzzy = all.Except(exact).Where(c => IsSubsequence(q, c.Label)).ToList();
        return [.. exact, .. fuzzy];
    }

    private void Filter()
    {
        // Passes the raw text; Match does the trimming.
        _shown = Match(_all, _input.Text, Recent);
        _selected = 0;
        Render();
    }

    private void Render()
    {
        _list.Children.Clear();
        for (var i = 0; i < _shown.Count; i++) _list.Children.Add(Row(_shown[i], i));
        // The message is set on every render but is only visible when nothing matched.
        _empty.Text = Loc.Format("Palette_Empty", _input.Text.Trim());
        _empty.Visibility = _shown.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        UpdateSelection();
    }

    private Button Row(PaletteCommand command, int index)
    {
        var r = Application.Current.Resources;
        var grid = new Grid
        {
            ColumnSpacing = 10,
            Height = ItemHeight,
            Padding = new Thickness(10, 0, 10, 0)
        };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.Children.Add(new TextBlock { Text = command.Label, VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
        var tag = new TextBlock { Text = command.Group, FontSize = 12, Foreground = (Brush)r["AATextTertiaryBrush"], VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(tag, 1);
        grid.Children.Add(tag);
        // The key-caps column is only filled when the command has a shortcut, and its Auto width
        // collapses to nothing otherwise.
        if (command.Keys is { } keys)
        {
            var caps = new KeyCaps { Keys = keys, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(caps, 2);
            grid.Children.Add(caps);
        }

        var button = new Button
        {
            Content = grid,
            Padding = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Background = new SolidColorBrush(Colors.Transparent),
            BorderThickness = new Thickness(0),
            CornerRadius = new CornerRadius(4),
            IsTabStop = false,
            Tag = index
        };
        // Hover uses the same tint as the selected row
        button.Resources["ButtonBackgroundPointerOver"] = r["AAPaletteSelectedBrush"];
        button.Resources["ButtonBackgroundPressed"] = r["AASubtlePressedBrush"];
        AutomationProperties.SetName(button, command.Keys is null
            ? $"{command.Label}, {command.Group}"
            : $"{command.Label}, {command.Group}, {command.Keys}");
        // Hovering moves the same highlight the arrow keys use, so mouse and keyboard never show
        // two selected rows.
        button.PointerEntered += (_, _) => { _selected = index; UpdateSelection(); };
        button.Click += async (_, _) => { _selected = index; await RunSelectedAsync(); };
        return button;
    }

    /// <summary>Index of the highlighted command in the shown list.</summary>
    public int SelectedIndex => _selected;

    public string Query => _input.Text;

    public void SetQuery(string text)
    {
        _input.Text = text;
    }

    private void UpdateSelection()
    {
        var r = Application.Current.Resources;
        // Repaints every row, because the previously highlighted row must lose its tint.
        foreach (var button in _list.Children.OfType<Button>())
        {
            var selected = (int)button.Tag == _selected;
            button.Background = selected ? (Brush)r["AAPaletteSelectedBrush"] : new SolidColorBrush(Colors.Transparent);
            AutomationProperties.SetItemStatus(button, selected ? Loc.Get("Palette_Selected") : "");
        }

        // False when the list is empty, because _selected is then 0 and there are no rows, so
        // neither scrolling nor the announcement runs.
        if (_selected < _list.Children.Count)
        {
            if (_list.Children[_selected] is not FrameworkElement)
                return; // Selection engine: ensure the highlighted command is in view
            // Scrolls only when the row is outside the viewport. Scrolling up aligns the row's
            // top. Scrolling down aligns its bottom plus 12px for the list padding. With a 340px
            // viewport at offset 0, row 9 spans 360 to 400, so the view moves to 400 - 340 + 12 =
            // 72.
            var top = _selected * ItemHeight;
            if (top < _scroller.VerticalOffset)
                _scroller.ChangeView(null, top, null, true);
            else if (top + ItemHeight > _scroller.VerticalOffset + _scroller.ViewportHeight)
                _scroller.ChangeView(null, top + ItemHeight - _scroller.ViewportHeight + 12, null, true);

            // Announce the highlighted command to screen readers while focus stays in
            // the search input.
            if (FrameworkElementAutomationPeer.FromElement(_input) is { } inputPeer && _shown.Count > 0)
                inputPeer.RaiseNotificationEvent(AutomationNotificationKind.Other,
                    AutomationNotificationProcessing.MostRecent, _shown[_selected].Label,
                    "ArtistAssistant.Palette");
        }
    }

    /// <summary>
    /// Public so callers can run the highlighted command without a key press or click.
    /// </summary>
    public async Task RunSelectedAsync()
    {
        // Returns quietly when nothing matches, so Enter on an empty list does nothing.
        if (_selected < 0 || _selected >= _shown.Count) return;
        var command = _shown[_selected];
        // Remove followed by Insert moves an existing Id to the front instead of duplicating it.
        Recent.Remove(command.Id);
        Recent.Insert(0, command.Id);
        // The palette closes and Closed fires before the command starts, so the command runs with
        // the overlay already gone.
        Close();
        await command.Run();
    }

    /// <summary>
    /// An async void handler, because the key event signature returns void. The Enter branch awaits
    /// the command run.
    /// </summary>
    private async void OnKey(object sender, KeyRoutedEventArgs e)
    {
        switch (e.Key)
        {
            case Windows.System.VirtualKey.Down:
                e.Handled = true;
                // Clamped at the last row. With an empty list the index stays where it is.
                if (_shown.Count > 0) _selected = Math.Min(_shown.Count - 1, _selected + 1);
                UpdateSelection();
                break;
            case Windows.System.VirtualKey.Up:
                e.Handled = true;
                // Clamped at 0, so Up on the first row, or on an empty list, leaves the index at
                // 0.
                _selected = Math.Max(0, _selected - 1);
                UpdateSelection();
                break;
            case Windows.System.VirtualKey.Enter:
                e.Handled = true;
                await RunSelectedAsync();
                break;
            case Windows.System.VirtualKey.Escape:
                e.Handled = true;
                Close();
                break;
        }
    }

    /// <summary>Decelerating 12px rise + fade, skipped when motion is turned off.</summary>
    private void AnimateIn()
    {
        var motion = App.GetService<IMotion>();
        // A zero Normal duration is taken to mean motion is off, and the panel then appears
        // without animation.
        if (motion.Normal == TimeSpan.Zero) return;
        // Translation has to be enabled on the element before its visual's "Translation" property
        // can be animated.
        ElementCompositionPreview.SetIsTranslationEnabled(_panel, true);
        var panelVisual = ElementCompositionPreview.GetElementVisual(_panel);
        var compositor = panelVisual.Compositor;
        var offset = compositor.CreateVector3KeyFrameAnimation();
        // The keyframes keep z at 32, the constructor's value, so the theme shadow's elevation
        // stays the same while the panel rises 12px into place.
        offset.InsertKeyFrame(0, new Vector3(0, -12, 32));
        offset.InsertKeyFrame(1, new Vector3(0, 0, 32), motion.Decelerate(compositor));
        offset.Duration = motion.Normal;
        var fade = compositor.CreateScalarKeyFrameAnimation();
        fade.InsertKeyFrame(0, 0);
        fade.InsertKeyFrame(1, 1, motion.Decelerate(compositor));
        fade.Duration = motion.Normal;
        panelVisual.StartAnimation("Translation", offset);
        panelVisual.StartAnimation("Opacity", fade);
    }

    private static Microsoft.UI.Xaml.Controls.StackPanel Hint(string keys, string label)
    {
        var panel = new Microsoft.UI.Xaml.Controls.StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 6
        };
        // Keys are separated by spaces, one chip each, so "↑ ↓" gives two chips and "Enter" gives
        // one.
        foreach (var key in keys.Split(' '))
            panel.Children.Add(new KeyCaps { Keys = key });
        panel.Children.Add(new TextBlock { Text = label, FontSize = 12, Foreground = (Brush)Application.Current.Resources["AATextTertiaryBrush"], VerticalAlignment = VerticalAlignment.Center });
        return panel;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.Controls;
using H.NotifyIcon;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Foundation;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using U = Microsoft.UI.Xaml.Controls;
using W = Microsoft.UI.Xaml;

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
        ((ContentControl)Dialog).Content = DialogPresenter.BuildLayout(spec, this, _narrow, out _focus);
        // Focusing before load would target an element not yet in the visual tree, so an unloaded
        // dialog keeps its focus target until FocusDefault is called later.
        if (((FrameworkElement)Dialog).IsLoaded) FocusDefault();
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

/// <summary>
/// Wrapping panel: lays visible children out left to right at their desired size and starts
/// a new row when the next child would exceed the available width. Rows are separated by
/// RowSpacing and positioned according to RowAlignment.
/// </summary>
public sealed class FlowPanel : Panel
{
    public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
        nameof(Spacing), typeof(double), typeof(FlowPanel), new PropertyMetadata(8.0, (d, _) => ((FlowPanel)d).InvalidateMeasure()));
    public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

    public static readonly DependencyProperty RowSpacingProperty = DependencyProperty.Register(
        nameof(RowSpacing), typeof(double), typeof(FlowPanel), new PropertyMetadata(8.0, (d, _) => ((FlowPanel)d).InvalidateMeasure()));
    public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }

    /// <summary>Horizontal position of each wrapped row: Left (default), Center, or Right.</summary>
    public static readonly DependencyProperty RowAlignmentProperty = DependencyProperty.Register(
        nameof(RowAlignment), typeof(HorizontalAlignment), typeof(FlowPanel),
        new PropertyMetadata(HorizontalAlignment.Left, (d, _) => ((FlowPanel)d).InvalidateArrange()));
    public HorizontalAlignment RowAlignment
    {
        get => (HorizontalAlignment)GetValue(RowAlignmentProperty);
        set => SetValue(RowAlignmentProperty, value);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        double w = 0;
        double rowH = 0;
        double h = 0;
        double maxRowW = 0;
        bool first = true;
        foreach (var c in Children)
        {
            c.Measure(availableSize);
            var s = c.DesiredSize;
            // Children are measured before the Collapsed check so every child gets a Measure call,
            // but only visible children count toward row width and height.
            if (c.Visibility == W.Visibility.Collapsed) continue;
            double nw = first ? s.Width : w + Spacing + s.Width;
            // A row's first child is never wrapped, so a child wider than the available width
            // still gets a row of its own instead of an empty row above it.
            if (!first && nw > availableSize.Width)
            {
                // The new row's height starts from the wrapping child alone; the spacing is added
                // only between rows, never after the last one.
                h += rowH + RowSpacing;
                maxRowW = Math.Max(maxRowW, w);
                w = s.Width;
                rowH = s.Height;
            }
            else
            {
                w = nw;
                rowH = Math.Max(rowH, s.Height);
            }
            first = false;
        }
        h += rowH;
        maxRowW = Math.Max(maxRowW, w);
        // Report the widest row when width is unconstrained; otherwise clamp it to the available width.
        return new Size(double.IsInfinity(availableSize.Width) ? maxRowW : Math.Min(maxRowW, availableSize.Width), h);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // Pass 1: group children into rows by width (needed to know each row's total width before positioning).
        var rows = new List<(List<W.UIElement> items, double total, double height)>();
        var row = new List<W.UIElement>();
        double rowW = 0;
        double rowH = 0;
        foreach (var c in Children)
        {
            if (c.Visibility == W.Visibility.Collapsed) continue;
            var s = c.DesiredSize;
            // This wrapping rule has to stay identical to the one in MeasureOverride, or arrange
            // would group rows differently from the size that measure reported.
            double rw = row.Count == 0 ? s.Width : rowW + Spacing + s.Width;
            if (row.Count > 0 && rw > finalSize.Width)
            {
                rows.Add((row, rowW, rowH));
                row = [];
                rowW = s.Width;
                rowH = s.Height;
            }
            else
            {
                rowW = rw;
                rowH = Math.Max(rowH, s.Height);
            }
            row.Add(c);
        }
        if (row.Count > 0) rows.Add((row, rowW, rowH));

        // Pass 2: position each row (left/center/right shift) and arrange its children.
        double y = 0;
        foreach (var (items, total, height) in rows)
        {
            double x = RowAlignment switch
            {
                HorizontalAlignment.Center => Math.Max(0, (finalSize.Width - total) / 2),
                HorizontalAlignment.Right => Math.Max(0, finalSize.Width - total),
                _ => 0
            };
            foreach (var c in items)
            {
                // Clamping to the final width keeps an oversized child inside the panel. For
                // example, a 300-wide child in a 200-wide panel is arranged 200 wide.
                double w = Math.Min(c.DesiredSize.Width, finalSize.Width);
                // Shorter children are centered vertically within the row. For example, a 20-high
                // item in a 32-high row is placed at y + 6.
                c.Arrange(new Rect(x, y + (height - c.DesiredSize.Height) / 2, w, c.DesiredSize.Height));
                x += w + Spacing;
            }
            y += height + RowSpacing;
        }
        return finalSize;
    }
}

/// <summary>
/// Key combination badge row (e.g. "Ctrl+F" → [Ctrl] + [F]). Key token mapping lives in DisplayName.
/// </summary>
public sealed class KeyCaps : StackPanel
{
    public static readonly DependencyProperty KeysProperty = DependencyProperty.Register(
        nameof(Keys), typeof(string), typeof(KeyCaps), new PropertyMetadata(
            "", (d, _) => ((KeyCaps)d).Rebuild()));

    public string Keys
    {
        get => (string)GetValue(KeysProperty);
        set => SetValue(KeysProperty, value);
    }

    public KeyCaps()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 4;
        VerticalAlignment = VerticalAlignment.Center;
    }

    /// <summary>Key token to display text (e.g. Esc, Shift); unknown tokens returned as-is.</summary>
    public static string DisplayName(string key) => key switch
    {
        "Ctrl" => Loc.Get("Key_Ctrl"),
        "Shift" => Loc.Get("Key_Shift"),
        "Alt" => Loc.Get("Key_Alt"),
        "Esc" => Loc.Get("Key_Esc"),
        "Enter" => Loc.Get("Key_Enter"),
        "Left" => "←",
        "Up" => "↑",
        "Down" => "↓",
        "Comma" => ",",
        _ => key
    };

    private void Rebuild()
    {
        // Every change to Keys discards the old badges and builds new ones from the current
        // string.
        Children.Clear();
        var res = Application.Current.Resources;
        // Empty tokens are dropped for the badges, so "Ctrl++" yields only a Ctrl badge.
        foreach (var k in Keys.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            Children.Add(new Border
            {
                Style = (Style)res["AAKeycapBorderStyle"],
                Child = new TextBlock { Text = DisplayName(k), Style = (Style)res["AAKeycapTextStyle"] }
            });
        }
        // The accessible name splits without RemoveEmptyEntries, so empty tokens still appear in
        // it as empty parts between " + " separators.
        AutomationProperties.SetName(this, string.Join(" + ", Keys.Split('+').Select(k => DisplayName(k.Trim()))));
    }
}

public sealed class NotificationItem
{
    public required Core.Notifications.NotificationRecord Record { get; init; }
    /// <summary>
    /// Severity is converted to the Sdk type on each read, not stored.
    /// </summary>
    public Sdk.Severity Severity => SeverityMap.ToSdk(Record.Severity);
    public string Title => Record.Title;
    public string Message => Record.Message ?? "";
    /// <summary>
    /// Collapsing the message when it is null or empty keeps empty space out of the notification
    /// entry.
    /// </summary>
    public Visibility MessageVisibility => string.IsNullOrEmpty(Record.Message) ? Visibility.Collapsed : Visibility.Visible;
    public Visibility UnreadVisibility => Record.Read ? Visibility.Collapsed : Visibility.Visible;
    public required string TimeText { get; init; }
    public required Brush Background { get; init; }
    public string AccessibleName =>
        $"{(Record.Read ? "" : Loc.Get("NotificationCenter_UnreadPrefix") + " ")}{Title}. {Message} {TimeText}".Trim();
    public string RemoveName => Loc.Get("NotificationCenter_Remove");
}

/*
 * Shows one circular radio swatch per AccentColor value and keeps the checked swatch matched to
 * SelectedIndex, which holds an accent's integer value rather than a position in the row. Build
 * creates the swatches on Loaded and whenever SwatchSize changes, then calls Sync. Sync writes
 * SelectedIndex into the swatches, and each swatch's Checked handler writes it back, with _syncing
 * stopping that loop. Focus redirection, arrow-key cycling and check-on-keyboard-focus together
 * make selection follow keyboard focus.
 */
using ArtistAssistant.App.Services;
using ArtistAssistant.Core.Settings;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.System;

namespace ArtistAssistant.App.Controls;

/// Horizontal row of circular accent swatches. Shift+Tab lands on the
/// selected one; arrow keys cycle within the row.
public sealed partial class AccentPicker : StackPanel
{
    public static readonly DependencyProperty SelectedIndexProperty =
        DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(AccentPicker),
            new PropertyMetadata(0, (d, _) => { ((AccentPicker)d).Sync(); }));

    public static readonly DependencyProperty SwatchSizeProperty =
        DependencyProperty.Register(nameof(SwatchSize), typeof(double), typeof(AccentPicker),
            new PropertyMetadata(28.0, (d, _) => ((AccentPicker)d).Build()));

    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public double SwatchSize { get => (double)GetValue(SwatchSizeProperty); set => SetValue(SwatchSizeProperty, value); }

    /// <summary>
    /// Set only while Sync runs, so the Checked handlers do not write SelectedIndex back while it
    /// is being applied.
    /// </summary>
    private bool _syncing;
    private readonly List<RadioButton> _buttons = [];

    public AccentPicker()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 4;
        XYFocusKeyboardNavigation = XYFocusKeyboardNavigationMode.Enabled;
        // Once lets Tab enter and leave the row as a single stop; arrow keys move within it.
        TabFocusNavigation = KeyboardNavigationMode.Once;
        AutomationProperties.SetName(this, Loc.Get("Accent_GroupName"));
        // Runs on every Loaded, so a picker that is removed and added again rebuilds its swatches.
        Loaded += (_, _) => Build();
        PreviewKeyDown += OnPreviewKeyDown;
        // Shift+Tab arrives here; redirect to the selected swatch so that
        // focus behaves like a native radio group while Tab passes through.
        GettingFocus += OnGettingFocus;
    }

    private void OnGettingFocus(UIElement sender, GettingFocusEventArgs e)
    {
        // Only focus moving onto one of this picker's swatches is considered.
        if (e.NewFocusedElement is not RadioButton target || !_buttons.Contains(target)) return;
        // Focus moving between swatches is left alone; only focus arriving from outside the row is
        // redirected.
        if (e.OldFocusedElement is RadioButton old && _buttons.Contains(old)) return;
        var selected = _buttons.FirstOrDefault(b => b.IsChecked == true);
        if (selected is not null && selected != target)
            e.TrySetNewFocusedElement(selected);
    }

    private void OnPreviewKeyDown(object sender, KeyRoutedEventArgs e)
    {
        var delta = e.Key switch { VirtualKey.Left or VirtualKey.Up => -1, VirtualKey.Right or VirtualKey.Down => 1, _ => 0 };
        if (delta == 0 || _buttons.Count == 0) return;
        // The focused swatch is the one whose FocusState is anything but Unfocused.
        var i = _buttons.FindIndex(b => b.FocusState != FocusState.Unfocused);
        if (i < 0) return;
        // Wraps at both ends: with 5 swatches and index 0, Left gives (0 - 1 + 5) % 5 = 4.
        var next = _buttons[(i + delta + _buttons.Count) % _buttons.Count];
        next.Focus(FocusState.Keyboard);
        next.IsChecked = true;
        // Marking the key handled stops XY navigation from moving focus a second time.
        e.Handled = true;
    }

    private void Build()
    {
        Children.Clear();
        _buttons.Clear();
        var res = Application.Current.Resources;
        var theme = App.GetService<IThemeService>();
        // A group name unique to this instance keeps two pickers from unchecking each other's
        // swatches.
        var group = "accent-" + GetHashCode();
        foreach (var accent in Enum.GetValues<AccentColor>())
        {
            var rb = new RadioButton
            {
                Style = (Style)res["AASwatchRadioButtonStyle"],
                Width = SwatchSize + 8, Height = SwatchSize + 8,
                Background = new SolidColorBrush(theme.ColorOf(accent)),
                Tag = (int)accent,
                GroupName = group,
            };
            var name = Loc.Get($"Accent_{accent}");
            AutomationProperties.SetName(rb, name);
            ToolTipService.SetToolTip(rb, name);
            rb.Checked += (s, _) => { if (!_syncing) SelectedIndex = (int)((RadioButton)s).Tag; };
            rb.GotFocus += (s, e) => { if (((RadioButton)s).FocusState == FocusState.Keyboard) ((RadioButton)s).IsChecked = true; };
            _buttons.Add(rb);
            Children.Add(rb);
        }
        // Swatches are created unchecked, so Sync must run to show the current SelectedIndex.
        Sync();
    }

    private void Sync()
    {
        _syncing = true;
        // If SelectedIndex matches no Tag, every swatch ends up unchecked.
        foreach (var b in _buttons) b.IsChecked = (int)b.Tag == SelectedIndex;
        _syncing = false;
    }
}

using ArtistAssistant.App.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.App.Controls;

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

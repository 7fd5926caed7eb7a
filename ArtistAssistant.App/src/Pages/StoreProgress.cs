using ArtistAssistant.App.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.App.Pages;

/// <summary>A running install or update in place of its button: the step, a bar and, while downloading, Cancel.</summary>
public sealed class StoreProgress : Grid
{
    readonly TextBlock _text = new() { FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
    readonly ProgressBar _bar = new() { Minimum = 0, Maximum = 100 };
    readonly Button _cancel;
    Action? _run;

    public StoreProgress()
    {
        ColumnSpacing = 8;
        RowSpacing = 4;
        MinWidth = 160;
        VerticalAlignment = VerticalAlignment.Center;
        ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });
        ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        RowDefinitions.Add(new() { Height = GridLength.Auto });
        RowDefinitions.Add(new() { Height = GridLength.Auto });
        _cancel = new Button
        {
            Content = new FontIcon { Glyph = "\uE711", FontSize = 12 },
            Style = (Style)Application.Current.Resources["AAIconButtonStyle"],
            VerticalAlignment = VerticalAlignment.Center,
        };
        _cancel.Click += (_, _) => _run?.Invoke();
        // The text carries the progress for screen readers; the bar only repeats it.
        AutomationProperties.SetLiveSetting(_text, AutomationLiveSetting.Polite);
        AutomationProperties.SetAccessibilityView(_bar, AccessibilityView.Raw);
        SetRow(_bar, 1);
        SetColumn(_cancel, 1);
        SetRowSpan(_cancel, 2);
        Children.Add(_text);
        Children.Add(_bar);
        Children.Add(_cancel);
    }

    public void Update(StoreBusySpec spec)
    {
        _text.Text = spec.Text;
        _bar.Value = spec.Percent;
        _cancel.Visibility = spec.CanCancel ? Visibility.Visible : Visibility.Collapsed;
        AutomationProperties.SetName(_cancel, spec.CancelName);
        ToolTipService.SetToolTip(_cancel, spec.CancelName);
        _run = spec.Cancel;
    }
}

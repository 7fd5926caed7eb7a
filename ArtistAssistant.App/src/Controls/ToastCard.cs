using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace ArtistAssistant.App.Controls;

/// One toast: severity icon, title, message, an optional action and a close button.
/// Toasts that aren't persistent dismiss themselves after a few seconds.
public sealed partial class ToastCard : UserControl
{
    private DispatcherQueueTimer? _timer;

    public event EventHandler? Dismissed;

    public ToastCard(ToastModel model)
    {
        var res = Application.Current.Resources;
        var (_, bg, border, _) = SeverityMap.Tokens(model.Severity);

        var grid = new Grid { ColumnSpacing = 12 };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.Children.Add(new SeverityIcon { Severity = model.Severity, Size = 16 });

        var text = new StackPanel { Spacing = 4 };
        text.Children.Add(new TextBlock { Text = model.Title, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        if (model.Message is not null)
            text.Children.Add(new TextBlock { Text = model.Message, TextWrapping = TextWrapping.Wrap, Foreground = (Brush)res["AATextSecondaryBrush"] });
        if (model.Action is { } action)
        {
            var run = new Button { Content = action.Label, Style = (Style)res["AAButtonStyle"], Margin = new Thickness(0, 4, 0, 0) };
            run.Click += async (_, _) => { Dismiss(); await action.Run(); };
            text.Children.Add(run);
        }
        Grid.SetColumn(text, 1);
        grid.Children.Add(text);

        var close = new Button { Content = new FontIcon { Glyph = "\uE711", FontSize = 12 }, Style = (Style)res["AAIconButtonStyle"], VerticalAlignment = VerticalAlignment.Top };
        AutomationProperties.SetName(close, Loc.Get("WinNotif_Dismiss"));
        close.Click += (_, _) => Dismiss();
        Grid.SetColumn(close, 2);
        grid.Children.Add(close);

        Content = new Border
        {
            Background = (Brush)res[bg], BorderBrush = (Brush)res[border], BorderThickness = new Thickness(1),
            CornerRadius = (CornerRadius)res["AAOverlayCornerRadius"], Padding = new Thickness(16, 12, 8, 12), Child = grid,
        };
        AutomationProperties.SetName(this, $"{model.Title}. {model.Message}");
        AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Polite);

        if (!model.Persistent)
        {
            _timer = DispatcherQueue.CreateTimer();
            _timer.Interval = TimeSpan.FromSeconds(5);
            _timer.IsRepeating = false;
            _timer.Tick += (_, _) => Dismiss();
            _timer.Start();
        }
    }

    private void Dismiss()
    {
        _timer?.Stop();
        Dismissed?.Invoke(this, EventArgs.Empty);
    }
}

using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace ArtistAssistant.App.Controls;

/// <summary>One home tile: a plugin widget's title and view (or its reload surface), draggable, with a remove button.</summary>
public sealed class WidgetCard : UserControl
{
    private readonly PluginHost _host;
    private readonly TextBlock _title = new() { Style = (Style)Application.Current.Resources["AASubtitleCaptionStyle"] };
    private readonly ContentPresenter _presenter = new();

    public WidgetCard(PluginWidget widget, PluginHost host)
    {
        _host = host;
        Widget = widget;
        CanDrag = true;
        AllowDrop = true;
        MinHeight = 180;

        var remove = new Button
        {
            Style = (Style)Application.Current.Resources["AAIconButtonStyle"],
            Content = new FontIcon { Glyph = "\uE711", FontSize = 12 },
            HorizontalAlignment = HorizontalAlignment.Right,
        };
        AutomationProperties.SetName(remove, Loc.Get("Home_RemoveWidget"));
        remove.Click += (_, _) => RemoveRequested?.Invoke(this, EventArgs.Empty);

        var grid = new Grid { RowSpacing = 8 };
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition());
        grid.Children.Add(_title);
        grid.Children.Add(remove);
        Grid.SetRow(_presenter, 1);
        grid.Children.Add(_presenter);

        Content = new Border
        {
            Padding = new Thickness(16),
            CornerRadius = new CornerRadius(8),
            BorderThickness = new Thickness(1),
            Background = (Brush)Application.Current.Resources["AACardFillBrush"],
            BorderBrush = (Brush)Application.Current.Resources["AAStrokeCardBrush"],
            Child = grid,
        };
        Update(widget);
    }

    public PluginWidget Widget { get; private set; }

    /// <summary>The user asked to take this tile off Home.</summary>
    public event EventHandler? RemoveRequested;

    /// <summary>Shows the widget's view, built once through the host's guard, or the reload surface while its plugin isn't running.</summary>
    public void Update(PluginWidget widget)
    {
        Widget = widget;
        var p = widget.Owner;
        _title.Text = widget.Registration.Title;
        AutomationProperties.SetName(this, widget.Registration.Title);

        if (p.State == PluginState.Running && widget.View is null && !widget.Failed)
        {
            widget.View = _host.Guard(p, "widget " + widget.Registration.Key, widget.Registration.CreateView);
            widget.Failed = widget.View is null;
        }

        if (widget.View is { } view)
        {
            // A view has one parent: release it from a card that showed it before.
            if (view.Parent is ContentPresenter prior && prior != _presenter)
                prior.Content = null;
            _presenter.Content = view;
        }
        else
        {
            _presenter.Content = new PluginErrorView(p,
                () => _host.ReloadAsync(p),
                () => _host.SetEnabledAsync(p, false),
                () => ((App)Application.Current).MainWindow?.NavigateTo("plugins"),
                App.GetService<ISettingsService>().Current.Advanced.DeveloperMode);
        }
    }

    /// <summary>Lets go of the plugin's view so another card (or a later visit) can show it.</summary>
    public void Detach() => _presenter.Content = null;
}

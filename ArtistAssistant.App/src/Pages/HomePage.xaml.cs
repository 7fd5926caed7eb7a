/*
 * Shows the plugin widgets as cards in a grid on the home page, filtered and ordered by the saved
 * home settings, with a final tile that opens the plugin manager. Rebuild is the one path that
 * brings the grid up to date. It reuses cached cards by host key, detaches cards no longer shown,
 * and replaces the panel's children only when their sequence differs. Drag and drop, removal and
 * undo each write the new order or hidden set into settings and then call Rebuild. Host, layout
 * and settings events are handled only between navigating to and from the page.
 */
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Sdk;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace ArtistAssistant.App.Pages;

/// <summary>Главная: плитки плагинов в сетке, перетаскивание плиток.</summary>
public sealed partial class HomePage : Page
{
    /// <summary>
    /// Custom data format, so a card's drop handler accepts only drags that carry a widget host
    /// key.
    /// </summary>
    private const string DragFormat = "ArtistAssistant.Widget";
    private readonly PluginHost _host = App.GetService<PluginHost>();
    private readonly ISettingsService _settings = App.GetService<ISettingsService>();
    private readonly LayoutService _layout = App.GetService<LayoutService>();
    private readonly FeedbackService _feedback = App.GetService<FeedbackService>();
    /// <summary>
    /// Cards are cached by host key, so a rebuild keeps the same card instances instead of
    /// recreating them.
    /// </summary>
    private readonly Dictionary<string, WidgetCard> _cards = new();
    /// <summary>
    /// Created on the first rebuild and reused on every later one.
    /// </summary>
    private Button? _addTile;

    public HomePage()
    {
        ViewModel = App.GetService<HomeViewModel>();
        InitializeComponent();
    }

    public HomeViewModel ViewModel { get; }
    /// <summary>Карточки в порядке раскладки.</summary>
    public IReadOnlyList<WidgetCard> Cards => [.. WidgetGrid.Children.OfType<WidgetCard>()];
    /// <summary>Текущее число колонок панели.</summary>
    public int Columns => WidgetGrid.Columns;

    /// <summary>
    /// Handlers are added here and removed in OnNavigatedFrom, so each visit to the page holds
    /// exactly one subscription to each event.
    /// </summary>
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        _host.Changed += OnChanged;
        _layout.WidthChanged += OnWidthChanged;
        _settings.Changed += OnSettingsChanged;
        Rebuild();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        _host.Changed -= OnChanged;
        _layout.WidthChanged -= OnWidthChanged;
        _settings.Changed -= OnSettingsChanged;
        // Detached cards stay in _cards, so the next rebuild calls Update on them instead of
        // creating new cards.
        foreach (var card in _cards.Values)
            card.Detach();
    }

    private void OnChanged(object? sender, EventArgs e) => Rebuild();

    private void OnSettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        // Перестраиваем только при переключении безопасного режима.
        if (e.Previous.Plugins.SafeMode != e.Current.Plugins.SafeMode)
            Rebuild();
    }

    private void OnWidthChanged(object? sender, double width)
        => WidgetGrid.Columns = WidgetGridPanel.ColumnsFor(_layout.Current, width);

    /// <summary>Порядок плиток: тот, что в настройках, затем остальные в порядке установки.</summary>
    public IReadOnlyList<PluginWidget> OrderedWidgets()
    {
        var home = _settings.Current.Home;
        var visible = _host.Widgets.Where(w => !home.HiddenWidgets.Contains(w.HostKey)).ToList();
        // Example: WidgetOrder [b, a] and visible widgets in install order [a, c, b] give keys
        // b→0, a→1, c→MaxValue, so the result is b, a, c. Keys missing from WidgetOrder tie at
        // MaxValue, and ThenBy keeps them in install order.
        return visible.OrderBy(w =>
        {
            var i = home.WidgetOrder.IndexOf(w.HostKey);
            return i < 0 ? int.MaxValue : i;
        })
        .ThenBy(visible.IndexOf)
        .ToList();
    }

    private void Rebuild()
    {
        ViewModel.Refresh();
        WidgetGrid.Columns = WidgetGridPanel.ColumnsFor(_layout.Current, _layout.WindowWidth);
        var widgets = OrderedWidgets();

        // The keys are copied with ToList first because the dictionary is changed inside the loop.
        foreach (var key in _cards.Keys.Where(k => widgets.All(w => w.HostKey != k)).ToList())
        {
            _cards[key].Detach();
            _cards.Remove(key);
        }

        var layout = new List<UIElement>();
        foreach (var widget in widgets)
        {
            if (!_cards.TryGetValue(widget.HostKey, out var card))
            {
                card = new WidgetCard(widget, _host);
                card.RemoveRequested += (_, _) => Remove(card.Widget);
                card.DragStarting += (_, e) =>
                {
                    e.Data.SetData(DragFormat, card.Widget.HostKey);
                    e.Data.RequestedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
                };
                card.DragOver += (_, e) =>
                {
                    if (e.DataView.Contains(DragFormat))
                        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
                };
                card.Drop += async (_, e) =>
                {
                    if (!e.DataView.Contains(DragFormat))
                        return;
                    if (await e.DataView.GetDataAsync(DragFormat) is string moved)
                        Move(moved, card.Widget.HostKey);
                };
                _cards[widget.HostKey] = card;
            }
            else
                card.Update(widget);
            layout.Add(card);
        }

        layout.Add(_addTile ??= AddTile());

        // Elements are compared by reference. When the same cards come back in the same order, the
        // children are left alone rather than cleared and re-added.
        if (!WidgetGrid.Children.SequenceEqual(layout))
        {
            WidgetGrid.Children.Clear();
            foreach (var element in layout)
                WidgetGrid.Children.Add(element);
        }
    }

    /// <summary>Перемещение плитки <paramref name="movedKey"/> на место <paramref name="targetKey"/>.</summary>
    public void Move(string movedKey, string targetKey)
    {
        if (movedKey == targetKey)
            return;
        var order = OrderedWidgets().Select(w => w.HostKey).ToList();
        var from = order.IndexOf(movedKey);
        var to = order.IndexOf(targetKey);
        // The move does nothing if either key is hidden or not installed.
        if (from < 0 || to < 0)
            return;
        // Example: order [a, b, c, d]. Dropping a on c gives from 0 and to 2, so [b, c, d] becomes
        // [b, c, a, d], placing a after c. Dropping d on b gives from 3 and to 1, so d lands
        // before b: [a, d, b, c].
        order.RemoveAt(from);
        order.Insert(to, movedKey);
        // Saved keys that are not currently visible, such as hidden or uninstalled ones, are
        // appended so their saved positions are kept.
        _settings.Update(s => s.Home.WidgetOrder = [.. order.Concat(s.Home.WidgetOrder.Where(k => !order.Contains(k)))]);
        Rebuild();
    }

    /// <summary>Убирает плитку с Home; уведомление предлагает отмену.</summary>
    public void Remove(PluginWidget widget)
    {
        var key = widget.HostKey;
        _settings.Update(s =>
        {
            // The check keeps HiddenWidgets free of duplicates, so the single removal in the undo
            // action is enough to show the tile again.
            if (!s.Home.HiddenWidgets.Contains(key))
                s.Home.HiddenWidgets.Add(key);
        });
        Rebuild();
        _feedback.Toast(Severity.Success, Loc.Format("Toast_WidgetRemoved", widget.Registration.Title),
            action: new FeedbackAction(Loc.Get("Toast_Undo"), () =>
            {
                // WidgetOrder is not changed by removal, so after undo the tile returns to its
                // saved position.
                _settings.Update(s => s.Home.HiddenWidgets.Remove(key));
                Rebuild();
                return Task.CompletedTask;
            }));
    }

    private Button AddTile()
    {
        var button = new Button
        {
            Style = (Style)Microsoft.UI.Xaml.Application.Current.Resources["AADashedTileStyle"],
            MinHeight = 180,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Command = ViewModel.OpenPluginManagerCommand,
        };
        var stack = new StackPanel { Spacing = 8, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        stack.Children.Add(new FontIcon { Glyph = "\uE710", FontSize = 20 });
        stack.Children.Add(new TextBlock { Text = Loc.Get("Nav_AddPlugin/Content") });
        button.Content = stack;
        // The content is an icon plus text, so the accessible name is set explicitly to the same
        // label.
        AutomationProperties.SetName(button, Loc.Get("Nav_AddPlugin/Content"));
        return button;
    }
}

/*
 * Builds an inline banner from a BannerModel, all in the constructor: a three-column grid holds
 * the severity icon, the wrapped title and message, and a row of buttons, each of which calls its
 * model delegate when clicked. ApplyLayout moves the button row under the message at the Compact
 * breakpoint and beside it otherwise, rerun on each LayoutService change while the banner is
 * loaded. PlayEnter raises a screen-reader notification with the title and message before running
 * the drop-in animation.
 */
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Controls;

/// Inline feedback banner: a severity icon, the title and message, and the
/// banner's action buttons, announced politely to assistive technology.
public sealed partial class AppBanner : UserControl
{
    private readonly Grid _grid;
    private readonly StackPanel _buttons;
    private readonly LayoutService _layout;

    public BannerModel Model { get; }

    public AppBanner(BannerModel model)
    {
        Model = model;
        _layout = App.GetService<LayoutService>();
        var res = Application.Current.Resources;
        // Only the second and third token values are used, as resource keys for the background and
        // border brushes.
        var (_, bg, border, _) = SeverityMap.Tokens(model.Severity);

        // Columns are icon (auto), text (star) and buttons (auto); the second row is used only
        // when the buttons wrap.
        _grid = new Grid { ColumnSpacing = 12, RowSpacing = 8 };
        _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        _grid.Children.Add(new SeverityIcon { Severity = model.Severity, Size = 16, VerticalAlignment = VerticalAlignment.Top });

        var text = new TextBlock { FontSize = 13, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Top };
        text.Inlines.Add(new Run { Text = model.Title, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold });
        // Three spaces separate title and message inside the same wrapping TextBlock.
        text.Inlines.Add(new Run { Text = "   " });
        text.Inlines.Add(new Run { Text = model.Message, Foreground = (Brush)res["AATextSecondaryBrush"] });
        Grid.SetColumn(text, 1);
        _grid.Children.Add(text);

        _buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, VerticalAlignment = VerticalAlignment.Top };
        foreach (var (label, accent, run) in model.Buttons)
        {
            // The accent flag picks the accent style over the plain one.
            var b = new Button { Content = label, Style = (Style)res[accent ? "AAAccentButtonStyle" : "AAButtonStyle"], MinHeight = 28, Height = 28, FontSize = 13 };
            // Each click calls the delegate captured for that button in this iteration.
            b.Click += (_, _) => run();
            _buttons.Children.Add(b);
        }
        _grid.Children.Add(_buttons);

        Content = new Border
        {
            Background = (Brush)res[bg], BorderBrush = (Brush)res[border],
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(16, 8, 12, 8),
            Child = _grid,
        };
        AutomationProperties.SetName(this, $"{model.Title}. {model.Message}");
        // Polite tells assistive technology to announce changes without interrupting current
        // speech.
        AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Polite);

        // Runs once here so placement is correct before loading, then again on Loaded in case the
        // breakpoint changed meanwhile.
        ApplyLayout();
        // Subscribing on Loaded and removing on Unloaded keeps the shared service from holding a
        // detached banner and from calling it.
        Loaded += (_, _) => { _layout.Changed += OnLayoutChanged; ApplyLayout(); };
        Unloaded += (_, _) => _layout.Changed -= OnLayoutChanged;
    }

    private void OnLayoutChanged(object? sender, Breakpoint e) => ApplyLayout();

    /// At narrow widths the buttons wrap beneath the message.
    private void ApplyLayout()
    {
        // Only Compact counts as narrow; every wider breakpoint keeps the buttons in the third
        // column.
        var narrow = _layout.Current == Breakpoint.Compact;
        Grid.SetRow(_buttons, narrow ? 1 : 0);
        Grid.SetColumn(_buttons, narrow ? 1 : 2);
        _buttons.HorizontalAlignment = narrow ? HorizontalAlignment.Left : HorizontalAlignment.Right;
    }

    /// Announces the banner, then plays the shared drop-in.
    public void PlayEnter(IMotion motion)
    {
        // FromElement can return null when no peer exists yet, so one is created; the null check
        // below covers creation failing too.
        var peer = FrameworkElementAutomationPeer.FromElement(this)
            ?? FrameworkElementAutomationPeer.CreatePeerForElement(this);
        // ImportantMostRecent lets a newer banner announcement replace a pending one with the same
        // activity id.
        peer?.RaiseNotificationEvent(
            AutomationNotificationKind.ActionCompleted,
            AutomationNotificationProcessing.ImportantMostRecent,
            $"{Model.Title}. {Model.Message}", "ArtistAssistant.Banner");
        Motion.DropIn(this, motion);
    }
}

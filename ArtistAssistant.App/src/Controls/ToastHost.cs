using ArtistAssistant.App.Services.Feedback;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.App.Controls;

/// The toast stack in the window's bottom-right corner, newest at the bottom.
public sealed partial class ToastHost : StackPanel
{
    public IReadOnlyList<ToastCard> Cards => [.. Children.OfType<ToastCard>()];

    public ToastHost()
    {
        Spacing = 8;
        Width = 360;
        Margin = new Thickness(16);
        HorizontalAlignment = HorizontalAlignment.Right;
        VerticalAlignment = VerticalAlignment.Bottom;
    }

    public void Show(ToastModel model)
    {
        var card = new ToastCard(model);
        card.Dismissed += (_, _) => Children.Remove(card);
        Children.Add(card);
    }
}

using ArtistAssistant.Plugins.Notes.Model;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.Plugins.Notes.Views;

/// <summary>The home-screen widget: the five most recent files, each opening in Notes.</summary>
public sealed class RecentNotesWidget : UserControl
{
    private readonly NotesController _controller;
    private readonly StackPanel _list = new() { Spacing = 2 };

    public RecentNotesWidget(NotesController controller)
    {
        _controller = controller;
        Content = _list;
        Build();
        EventHandler changed = (_, _) => Build();
        Loaded += (_, _) => { _controller.RecentChanged -= changed; _controller.RecentChanged += changed; Build(); };
        Unloaded += (_, _) => _controller.RecentChanged -= changed;
    }

    private void Build()
    {
        _list.Children.Clear();
        if (_controller.RecentFiles.Count == 0)
            _list.Children.Add(new TextBlock { Text = _controller.Context.Strings.Get("MenuRecentEmpty"), Opacity = 0.7 });
        foreach (string path in _controller.RecentFiles.Take(5))
        {
            HyperlinkButton link = new() { Content = Path.GetFileName(path), Padding = new Thickness(4, 2, 4, 2) };
            ToolTipService.SetToolTip(link, path);
            link.Click += async (_, _) =>
            {
                _controller.Context.Pages.Navigate(NotesController.PageKey);
                await _controller.OpenAsync(path);
            };
            _list.Children.Add(link);
        }
    }
}

/*
 * Builds the fallback surface for a plugin: an error icon, a title and body chosen by whether its
 * State is Crashed, and buttons that call the caller-supplied delegates. When the plugin carries
 * an Error, a details panel with text from Describe is added. In developer mode that panel starts
 * open with no toggle; otherwise it starts collapsed behind a show/hide link. Everything is built
 * once in the constructor and wrapped in a ScrollViewer so long traces can scroll.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.App.Controls;

/// What the surface shows in place of a plugin that won't render or couldn't start: the reason
/// in the shared failure idiom, the two actions that resolve it, and — disclosed, never default
/// — the full reason string.
public sealed class PluginErrorView : UserControl
{
    public PluginErrorView(Plugins.PluginRuntime plugin, Func<Task> reload, Func<Task> turnOff,
                           Action openPluginManager, bool developerMode)
    {
        var res = Application.Current.Resources;
        // Any state other than Crashed is treated as a start failure, which changes the title,
        // body and actions below.
        bool crashed = plugin.State == Plugins.PluginState.Crashed;

        var stack = new StackPanel
        {
            Spacing = 12,
            Padding = new Thickness(16, 48, 16, 48),
            HorizontalAlignment = HorizontalAlignment.Center,
            MaxWidth = 560,
        };

        stack.Children.Add(new SeverityIcon
        {
            Severity = Sdk.Severity.Error,
            Size = 48,
            HorizontalAlignment = HorizontalAlignment.Center,
        });

        stack.Children.Add(new TextBlock
        {
            Text = Services.Loc.Format(crashed ? "PluginError_CrashedTitle" : "PluginError_FailedTitle", plugin.Name),
            FontSize = 18,
            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
        });

        // For a start failure the plugin's own FailureReason is shown, falling back to a generic
        // localized reason when it is null.
        stack.Children.Add(new TextBlock
        {
            Text = crashed
                ? Services.Loc.Get("PluginError_CrashedBody")
                : plugin.FailureReason ?? Services.Loc.Get("Plugin_Reason_StartFailed"),
            Foreground = (Microsoft.UI.Xaml.Media.Brush)res["AATextSecondaryBrush"],
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 21,
            MaxWidth = 420,
        });

        // The two actions, in the shared severity idiom: a crashed plugin gets the two ways out;
        // a plugin that failed to start named its reason above, so the single useful action is
        // the one that fixes it.
        var actions = new Controls.FlowPanel
        {
            Spacing = 8,
            RowSpacing = 8,
            RowAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 4, 0, 0),
        };
        if (crashed)
        {
            // The async lambdas convert to Action, so the click handler returns at the first await
            // while reload or turnOff carries on.
            actions.Children.Add(Button(Services.Loc.Get("PluginError_Reload"), "AAAccentButtonStyle", async () => await reload()));
            actions.Children.Add(Button(Services.Loc.Get("PluginError_TurnOff"), "AAButtonStyle", async () => await turnOff()));
        }
        else
        {
            actions.Children.Add(Button(Services.Loc.Get("Notify_OpenPluginManager"), "AAAccentButtonStyle", openPluginManager));
        }
        stack.Children.Add(actions);

        // The details link and panel exist only when an Error is present; a failure without one
        // shows just the reason and actions.
        if (plugin.Error is { } error)
        {
            var details = new Border
            {
                Background = (Microsoft.UI.Xaml.Media.Brush)res["AACodeFillBrush"],
                BorderBrush = (Microsoft.UI.Xaml.Media.Brush)res["AAStrokeCardBrush"],
                BorderThickness = new Thickness(1),
                CornerRadius = (CornerRadius)res["AASettingsCardCornerRadius"],
                Padding = new Thickness(12),
                Visibility = Visibility.Collapsed,
                Child = new TextBlock
                {
                    Text = Describe(error, developerMode),
                    FontFamily = (Microsoft.UI.Xaml.Media.FontFamily)res["AAMonoFontFamily"],
                    FontSize = 12,
                    TextWrapping = TextWrapping.Wrap,
                    IsTextSelectionEnabled = true,
                    Foreground = (Microsoft.UI.Xaml.Media.Brush)res["AATextSecondaryBrush"],
                },
            };

            var toggle = new HyperlinkButton
            {
                Content = Services.Loc.Get("PluginError_ShowDetails"),
                FontSize = 13,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 4, 0, 0),
            };
            // Each click flips the panel's visibility and swaps the link text so it names the next
            // action.
            toggle.Click += (_, _) =>
            {
                bool show = details.Visibility == Visibility.Collapsed;
                details.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                toggle.Content = Services.Loc.Get(show ? "PluginError_HideDetails" : "PluginError_ShowDetails");
            };

            stack.Children.Add(toggle);
            stack.Children.Add(details);
            // In developer mode the panel is open from the start, so the link is removed and the
            // panel shown.
            if (developerMode) toggle.Visibility = Visibility.Collapsed;
            if (developerMode) details.Visibility = Visibility.Visible;
        }

        Content = new ScrollViewer { Content = stack, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }

    /// The failure's text: user mode gets the type, the top frames and where the full trace
    /// lives; developer mode gets all of it.
    public static string Describe(Exception error, bool full)
    {
        // Only one level of AggregateException is unwrapped, and only when it has an
        // InnerException; otherwise the error itself is described.
        var root = error is AggregateException { InnerException: { } inner } ? inner : error;
        // A null StackTrace yields no frames, and trimming drops the carriage return of CRLF line
        // ends. With ten frames and full false, shown holds the first three.
        var frames = (root.StackTrace ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var shown = full ? frames : frames.Take(3).ToArray();

        string logs = App.GetService<Core.AppPaths>().LogsFolder;
        // The output is the type name and message, then one line per shown frame, then the
        // localized line naming the logs folder; with no frames an empty line sits between them.
        return $"{root.GetType().Name}: {root.Message}\n{string.Join('\n', shown)}\n{Services.Loc.Format("PluginError_Logs", logs)}";
    }

    /// <summary>
    /// Wraps a label, a style looked up by key in the application resources and a click action into
    /// a button.
    /// </summary>
    private static Button Button(string label, string style, Action run)
    {
        var button = new Button { Content = label, Style = (Style)Application.Current.Resources[style] };
        button.Click += (_, _) => run();
        return button;
    }
}

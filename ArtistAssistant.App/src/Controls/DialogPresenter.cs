/*
 * Shows modal dialogs built from a DialogSpec and allows only one at a time. OpenAsync waits on a
 * one-slot semaphore, sizes a ContentDialog through ApplyChrome, wraps it in a DialogSession and
 * wires the closing veto, default focus and window-resize handling. It then starts RunAsync
 * without awaiting it and returns the session. RunAsync awaits the platform dialog, clears the
 * open state, frees the gate and completes the session. ShowAsync is OpenAsync plus waiting for
 * that completion, and BuildLayout turns a spec into a scrollable body over a button footer.
 */
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Sdk;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace ArtistAssistant.App.Controls;

/// <summary>Shows dialogs through the window's XamlRoot. Enforces the one-open-at-a-time rule
/// internally: <see cref="_gate"/> queues callers until the open dialog has closed.</summary>
public sealed class DialogPresenter
{
    /// <summary>Set/cleared on the window's UI thread.</summary>
    public bool IsOpen { get; private set; }
    public ContentDialog? Current { get; private set; }
    /// <summary>The open dialog's external surface — <see cref="OpenAsync"/>'s handle. Null when closed.</summary>
    public DialogSession? CurrentSession { get; private set; }

    /// <summary>
    /// Capacity one: OpenAsync takes it and only RunAsync's finally gives it back, so a second
    /// caller waits until the first dialog's ShowAsync has returned.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public async Task<DialogResult> ShowAsync(DialogSpec spec, XamlRoot root, Breakpoint breakpoint, double windowWidth)
    {
        // Returns only after the dialog has closed; the result comes from the session's completion
        // task, not from ContentDialog's own result.
        var session = await OpenAsync(spec, root, breakpoint, windowWidth);
        return await session.Completion;
    }

    /// <summary>Waits for the gate, starts showing the dialog and returns its session without
    /// waiting for the dialog to close.</summary>
    public async Task<DialogSession> OpenAsync(DialogSpec spec, XamlRoot root, Breakpoint breakpoint, double windowWidth)
    {
        // The wait comes before any UI is created, so a queued caller builds its dialog only after
        // the previous one is gone.
        await _gate.WaitAsync();
        var dialog = new ContentDialog { XamlRoot = root };
        ApplyChrome(dialog, breakpoint, windowWidth, spec.Width);
        // The session receives the compact flag at creation; later breakpoint changes reach it
        // through Relayout.
        var session = new DialogSession(dialog, breakpoint == Breakpoint.Compact);
        session.Update(spec);

        // No template buttons: the content builds its own footer.
        dialog.Closing += (_, e) =>
        {
            // Clicks on a closing button mark the session so this veto is skipped.
            if (session.ClosingByButton) return;
            // Escape and programmatic hides land here; veto unless the spec allows escape.
            if (!session.Spec.AllowEscape || session.Spec.OnEscape?.Invoke() == false) e.Cancel = true;
        };
        dialog.Opened += (_, _) => session.FocusDefault();
        // Every open subscribes a new local handler, and the continuation below removes it, so
        // handlers do not pile up across dialogs.
        root.Changed += OnRootChanged;

        void OnRootChanged(XamlRoot sender, XamlRootChangedEventArgs e)
        {
            var width = sender.Size.Width;
            if (width <= 0) return; // a freshly-shown XamlRoot momentarily reports 0 — act only on a real size
            // Every non-Compact breakpoint collapses to Expanded, so the dialog knows only these
            // two layouts.
            var bp = Breakpoints.FromWidth(width) == Breakpoint.Compact ? Breakpoint.Compact : Breakpoint.Expanded;
            ApplyChrome(dialog, bp, width, session.Spec.Width);
            // The template's BackgroundElement keeps its own MinWidth/MaxWidth, so set it to the new width too.
            var targetWidth = (double)dialog.Resources["ContentDialogMinWidth"];
            foreach (var element in MainWindow.Descendants(dialog).OfType<FrameworkElement>()
                         .Where(element => element.Name == "BackgroundElement"))
            {
                element.MinWidth = targetWidth;
                element.MaxWidth = targetWidth;
            }
            // Rebuilds the content for the new breakpoint only after the new width is in place.
            session.Relayout(bp == Breakpoint.Compact);
        }

        // FromCurrentSynchronizationContext captures the caller's context, so OpenAsync must run
        // on the UI thread. Otherwise it throws, and the handler removal also runs on that thread.
        _ = session.Completion.ContinueWith(_ => root.Changed -= OnRootChanged,
            TaskScheduler.FromCurrentSynchronizationContext()); // unhook once the dialog completes

        // State is published before RunAsync starts, so the presenter reads as open from the
        // moment the session is returned.
        IsOpen = true;
        Current = dialog;
        CurrentSession = session;
        // Fire-and-forget: the caller gets the session while the dialog is still showing.
        _ = RunAsync(session);
        return session;
    }

    private async Task RunAsync(DialogSession session)
    {
        try
        {
            await session.Dialog.ShowAsync();
        }
        finally
        {
            // In the finally block, so the gate is released even if ShowAsync throws. The gate is
            // freed before Complete, so code resuming from Completion can open the next dialog
            // without waiting on this one.
            IsOpen = false;
            Current = null;
            CurrentSession = null;
            _gate.Release();
            session.Complete();
        }
    }

    /// <summary>
    /// The result is a two-row grid: a star-height scroll area for the content and an auto-height
    /// footer for the buttons. The focus output is the button the caller should focus, or null when
    /// the content handles focus.
    /// </summary>
    internal static UIElement BuildLayout(DialogSpec spec, DialogSession session, bool narrow, out Microsoft.UI.Xaml.Controls.Button? focus)
    {
        var resources = Microsoft.UI.Xaml.Application.Current.Resources;
        var stack = new StackPanel { Padding = new Thickness(24), Spacing = 14 };

        stack.Children.Add(new TextBlock
        {
            Text = spec.Title, FontSize = 20, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap, LineHeight = 26,
        });

        // Optional parts are added only when present, always in this order: title, body, details,
        // link, custom content.
        if (spec.Body is { } body)
            stack.Children.Add(new TextBlock
            {
                Text = body, TextWrapping = TextWrapping.Wrap, LineHeight = 21,
                Foreground = (Brush)resources["AATextSecondaryBrush"],
            });

        if (spec.Details is { } details)
            stack.Children.Add(BuildDetails(details));

        if (spec.LinkLabel is { } linkLabel)
        {
            var link = new HyperlinkButton { Content = linkLabel, Padding = new Thickness(0), FontSize = 13, FontWeight = FontWeights.SemiBold };
            link.Click += (_, _) => spec.LinkRun?.Invoke();
            stack.Children.Add(link);
        }

        if (spec.Content is { } custom)
        {
            // A UIElement can have only one parent, so content still sitting in an earlier Panel
            // is detached first; adding it while still attached would fail.
            if (custom is FrameworkElement felement && felement.Parent is Panel owner) owner.Children.Remove(custom);
            stack.Children.Add(custom);
        }

        // A null list gets a single OK primary button, but an empty list is kept and produces an
        // empty footer.
        var buttons = spec.Buttons ?? [new DialogButton("ok", Loc.Get("Dialog_OK"), DialogButtonKind.Primary)];
        // Horizontal, trailing, 8px gap; equal-width columns when narrow.
        var row = (Panel)(narrow ? new Microsoft.UI.Xaml.Controls.Grid { ColumnSpacing = 8 } : new StackPanel
        {
            Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right,
        });
        focus = null;
        // In narrow mode each button adds a star column, so three buttons each take a third of the
        // row.
        for (var index = 0; index < buttons.Count; index++)
        {
            var buttonSpec = buttons[index];
            var button = BuildButton(buttonSpec);
            button.IsEnabled = !buttonSpec.Disabled;
            button.Click += (_, _) =>
            {
                buttonSpec.Run?.Invoke();
                // The button's own action runs before the dialog is asked to close.
                if (buttonSpec.ClosesDialog) session.Close(buttonSpec.Id);
            };
            if (row is Microsoft.UI.Xaml.Controls.Grid grid)
            {
                grid.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Microsoft.UI.Xaml.Controls.Grid.SetColumn(button, index);
                button.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            row.Children.Add(button);
            // An explicit FocusButtonId takes priority; if several buttons share that id, the last
            // one wins.
            if (spec.FocusButtonId == buttonSpec.Id) focus = button;
        }

        // Default focus: the normal button when a danger button is present, else the primary one.
        focus ??= buttons.Any(b => b.Kind == DialogButtonKind.Danger) ? row.Children.OfType<Microsoft.UI.Xaml.Controls.Button>().FirstOrDefault(b => (b.Tag as DialogButton)?.Kind == DialogButtonKind.Normal)
            : row.Children.OfType<Microsoft.UI.Xaml.Controls.Button>().FirstOrDefault(b => (b.Tag as DialogButton)?.Kind == DialogButtonKind.Primary);
        // This lookup relies on BuildButton storing the spec in Tag. With a Danger button but no
        // Normal one, the previous step yields null and the last enabled button is used.
        focus ??= row.Children.OfType<Microsoft.UI.Xaml.Controls.Button>().LastOrDefault(b => b.IsEnabled);
        // FocusContent overrides any button choice, even an explicit FocusButtonId.
        if (spec.FocusContent) focus = null; // the content owns the automatic focus

        var footer = new Microsoft.UI.Xaml.Controls.Border
        {
            Background = (Brush)resources["AADialogFooterFillBrush"],
            BorderBrush = (Brush)resources["AAStrokeCardBrush"],
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(24, 20, 24, 20),
            Child = row,
        };

        var layout = new Microsoft.UI.Xaml.Controls.Grid();
        layout.RowDefinitions.Add(new Microsoft.UI.Xaml.Controls.RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        layout.RowDefinitions.Add(new Microsoft.UI.Xaml.Controls.RowDefinition { Height = GridLength.Auto });
        // Long content scrolls inside the top row, so the footer stays visible below it.
        layout.Children.Add(new ScrollViewer { Content = stack, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        Microsoft.UI.Xaml.Controls.Grid.SetRow(footer, 1);
        layout.Children.Add(footer);

        return layout;
    }

    /// <summary>
    /// Example: in a compact 400-wide window, width is 368. In an expanded 500-wide window with
    /// spec width 560, width is min(560, 468) = 468. In any 150-wide window, width clamps up to
    /// 200. With no spec width, the app's AADialogWidth resource is the cap.
    /// </summary>
    private static void ApplyChrome(ContentDialog dialog, Breakpoint breakpoint, double windowWidth, double? specWidth)
    {
        var resources = Microsoft.UI.Xaml.Application.Current.Resources;
        var width = breakpoint == Breakpoint.Compact
            ? Math.Max(200, windowWidth - 32) // the dialog fills the window at compact width
            : Math.Min(specWidth ?? (double)resources["AADialogWidth"], Math.Max(200, windowWidth - 32));

        dialog.Resources["ContentDialogPadding"] = new Thickness(0); // the layout carries its own padding
        // Min and Max are set to the same value, so the dialog takes exactly this width.
        dialog.Resources["ContentDialogMinWidth"] = width;
        dialog.Resources["ContentDialogMaxWidth"] = width;
        dialog.Resources["ContentDialogBackground"] = resources["AACardFillBrush"];
        dialog.Resources["ContentDialogTopOverlay"] = resources["AACardFillBrush"];
        dialog.Resources["ContentDialogBorderBrush"] = resources["AAStrokeOverlayBrush"];
        dialog.Resources["ContentDialogBorderWidth"] = new Thickness(1);
        dialog.Resources["ContentDialogCommandSpaceMargin"] = new Thickness(0); // the footer is our own surface
    }

    private static Microsoft.UI.Xaml.Controls.Button BuildButton(DialogButton spec)
    {
        var resources = Microsoft.UI.Xaml.Application.Current.Resources;
        // Tag holds the spec so that BuildLayout's focus fallback can find buttons by kind.
        var button = new Microsoft.UI.Xaml.Controls.Button { Content = spec.Label, MinWidth = 96, Tag = spec };

        switch (spec.Kind)
        {
            case DialogButtonKind.Primary:
                button.Style = (Style)resources["AAAccentButtonStyle"];
                break;
            // Danger keeps the base style but overrides the lightweight brushes for the rest,
            // hover and pressed states, with white text in all three.
            case DialogButtonKind.Danger:
                button.Style = (Style)resources["AAButtonStyle"];
                button.FontWeight = FontWeights.SemiBold;
                var white = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.White);
                button.Resources["ButtonBackground"] = resources["AADangerFillBrush"];
                button.Resources["ButtonBackgroundPointerOver"] = resources["AADangerFillHoverBrush"];
                button.Resources["ButtonBackgroundPressed"] = resources["AADangerFillPressedBrush"];
                button.Resources["ButtonBorderBrush"] = resources["AADangerFillBrush"];
                button.Resources["ButtonBorderBrushPointerOver"] = resources["AADangerFillHoverBrush"];
                button.Resources["ButtonBorderBrushPressed"] = resources["AADangerFillPressedBrush"];
                button.Resources["ButtonForeground"] = white;
                button.Resources["ButtonForegroundPointerOver"] = white;
                button.Resources["ButtonForegroundPressed"] = white;
                break;
            default:
                button.Style = (Style)resources["AAButtonStyle"];
                break;
        }

        return button;
    }

    private static UIElement BuildDetails(string details)
    {
        var resources = Microsoft.UI.Xaml.Application.Current.Resources;
        var chevron = new Microsoft.UI.Xaml.Controls.FontIcon { Glyph = "\uE76C", FontSize = 10 };       // ChevronRight
        // Centre origin, so the 90-degree turn on expand rotates the chevron in place.
        chevron.RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5);
        chevron.RenderTransform = new Microsoft.UI.Xaml.Media.RotateTransform();
        var head = new Microsoft.UI.Xaml.Controls.StackPanel { Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal, Spacing = 6 };
        head.Children.Add(chevron);
        head.Children.Add(new TextBlock { Text = Loc.Get("Dialog_Details") });

        var toggle = new Microsoft.UI.Xaml.Controls.HyperlinkButton { Content = head, Padding = new Thickness(0), FontSize = 13, FontWeight = FontWeights.SemiBold };
        var block = new Microsoft.UI.Xaml.Controls.Border
        {
            Background = (Brush)resources["AACodeFillBrush"],
            BorderBrush = (Brush)resources["AAStrokeCardBrush"],
            BorderThickness = new Thickness(1),
            CornerRadius = (CornerRadius)resources["AASettingsCardCornerRadius"],
            Padding = new Thickness(12),
            Visibility = Visibility.Collapsed,
            Child = new TextBlock
            {
                Text = details, FontFamily = (FontFamily)resources["AAMonoFontFamily"], FontSize = 12,
                TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true,
                Foreground = (Brush)resources["AATextSecondaryBrush"],
            },
        };

        toggle.Click += (_, _) =>
        {
            // The next state is derived from current visibility, so repeated clicks alternate.
            var expand = block.Visibility == Visibility.Collapsed;
            block.Visibility = expand ? Visibility.Visible : Visibility.Collapsed;
            ((Microsoft.UI.Xaml.Media.RotateTransform)chevron.RenderTransform).Angle = expand ? 90 : 0;
            // The item status lets assistive technology announce the expanded or collapsed state.
            Microsoft.UI.Xaml.Automation.AutomationProperties.SetItemStatus(toggle, expand ? Loc.Get("Dialog_DetailsExpanded") : Loc.Get("Dialog_DetailsCollapsed"));
        };

        // The block starts collapsed and appears below its toggle when clicked.
        return new Microsoft.UI.Xaml.Controls.StackPanel { Spacing = 8, Children = { toggle, block } };
    }
}

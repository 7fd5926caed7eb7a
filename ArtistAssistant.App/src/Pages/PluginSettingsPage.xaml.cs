/*
 * Builds one plugin's settings page in code as cards: host-level toggles, a permissions list, and
 * the settings the plugin registered itself. On navigation it resolves the plugin runtime from the
 * navigation parameter, subscribes to host and layout change events and builds; leaving the page
 * unsubscribes. On a host change it resolves the runtime again and rebuilds only when a signature
 * of the shown state differs, so other changes leave existing controls in place. Controls write
 * back through the host or the plugin context as soon as they change, and permission buttons
 * rebuild explicitly after their await.
 */
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Linq;

namespace ArtistAssistant.App.Pages;

/// <summary>Settings for one plugin, in the same vocabulary as the built-in ones.</summary>
public sealed partial class PluginSettingsPage : Page
{
    private readonly PluginHost _host = App.GetService<PluginHost>();
    private readonly FeedbackService _feedback = App.GetService<FeedbackService>();
    private readonly LayoutService _layout = App.GetService<LayoutService>();
    /// <summary>
    /// Null when no plugin matches the id; Build then leaves the page empty.
    /// </summary>
    private PluginRuntime? _runtime;
    /// <summary>
    /// Signature of the state last rendered, compared in OnHostChanged to decide whether to
    /// rebuild.
    /// </summary>
    private string _shownSignature = "";

    public PluginSettingsPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        // The parameter is passed as a string, or as null when it is not one.
        _runtime = _host.Find(PluginKeys.PluginId(e.Parameter as string));
        // Paired with the removals in OnNavigatedFrom, so a page that has been left stops
        // rebuilding on host or layout events.
        _host.Changed += OnHostChanged;
        _layout.Changed += OnLayoutChanged;
        ApplyBreadcrumbSize();
        Build();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        _host.Changed -= OnHostChanged;
        _layout.Changed -= OnLayoutChanged;
    }

    private void OnLayoutChanged(object? sender, Breakpoint e) => ApplyBreadcrumbSize();

    /// <summary>Matches the breadcrumb to the page title size of the current layout.</summary>
    private void ApplyBreadcrumbSize()
    {
        // Only the Compact breakpoint picks the narrow size; every other breakpoint uses the
        // regular title size.
        var key = _layout.Current == Breakpoint.Compact ? "AAPageTitleFontSizeNarrow" : "AAPageTitleFontSize";
        // The resource must hold a double, or the cast throws.
        Breadcrumb.Resources["BreadcrumbBarItemThemeFontSize"] = (double)Application.Current.Resources[key];
    }

    private void OnHostChanged(object? sender, EventArgs e)
    {
        // Looks the plugin up again by its previous id so the page follows the host's current
        // runtime object; if _runtime was already null, the id passed is null.
        _runtime = _host.Find(_runtime?.Id);
        // Rebuilds only when a field in the signature changed. A plugin leaving Running changes
        // r.State and rebuilds, but a changed setting value does not, so a text box being typed
        // into is not recreated.
        if (Signature() != _shownSignature)
            Build();
    }

    /// <summary>
    /// Joins state, enabled flag, navigation flag, notification flag, the comma-joined revoked
    /// permissions and the count of registered settings; no runtime gives an empty string.
    /// </summary>
    private string Signature() => _runtime is { } r
        ? $"{r.State}|{r.IsEnabled}|{r.Installed.State.ShowInNavigation}|{r.Installed.State.NotificationsEnabled}" +
          $"|{string.Join(',', r.Installed.State.RevokedPermissions)}|{r.RegisteredSettings.Count}"
        : "";

    private void Build()
    {
        // Clearing first means a missing runtime leaves an empty page. Group appends to
        // SectionsHost, so groups appear in the order they are created.
        SectionsHost.Children.Clear();
        if (_runtime is not { } p)
            return;

        // Recorded before any controls are made, so the next host change compares against exactly
        // this state.
        _shownSignature = Signature();
        Breadcrumb.ItemsSource = new[] { p.Name, Services.Loc.Get("PluginSettings_Settings") };

        var host = Group(Services.Loc.Get("PluginSettings_GroupHost"));
        host.Children.Add(Card(Services.Loc.Get("PluginSettings_TurnedOn"),
            Services.Loc.Get("PluginSettings_TurnedOnDescription"),
            Toggle(p.IsEnabled, on => _ = _host.SetEnabledAsync(p, on))));
        host.Children.Add(Card(Services.Loc.Get("PluginSettings_ShowInNav"),
            Services.Loc.Get("PluginSettings_ShowInNavDescription"),
            Toggle(p.Installed.State.ShowInNavigation, on => _host.SetShowInNavigation(p, on))));

        if (p.RegisteredWidgets.Count > 0)
        {
            var keys = p.RegisteredWidgets.Select(w => w.HostKey).ToList();
            var settings = App.GetService<Services.ISettingsService>();
            host.Children.Add(Card(Services.Loc.Get("PluginSettings_ShowWidgets"),
                Services.Loc.Get("PluginSettings_ShowWidgetsDescription"),
                Toggle(keys.Any(k => !settings.Current.Home.HiddenWidgets.Contains(k)),
                    on => settings.Update(s =>
                    {
                        if (on)
                            s.Home.HiddenWidgets.RemoveAll(keys.Contains);
                        else
                            s.Home.HiddenWidgets.AddRange(keys.Where(k => !s.Home.HiddenWidgets.Contains(k)));
                    }))));
        }

        // The card appears when the plugin has the notifications permission, but the toggle is on
        // only if notifications are both enabled and granted.
        if (p.Installed.HasPermission("notifications"))
        {
            host.Children.Add(Card(Services.Loc.Get("PluginSettings_Notifications"),
                Services.Loc.Format("PluginSettings_NotificationsDescription", p.Name),
                Toggle(p.Installed.State.NotificationsEnabled && p.Installed.IsGranted("notifications"),
                    on => _host.SetNotifications(p, on))));
        }

        var perm = Group(Services.Loc.Get("PluginSettings_GroupPermissions"));
        // Data and page access are shown as required, with no control to change them.
        perm.Children.Add(Card(Services.Loc.Get("Perm_Data"), Services.Loc.Get("PluginSettings_Required"), null));
        perm.Children.Add(Card(Services.Loc.Get("Perm_Pages"), Services.Loc.Get("PluginSettings_Required"), null));
        foreach (var permission in p.Manifest.Permissions)
        {
            var granted = p.Installed.IsGranted(permission);
            Button? button = null;
            // Only revocable permissions get a button; the rest show their status alone.
            if (PluginPermissions.IsRevocable(permission))
            {
                // The label follows the grant state at build time.
                button = new Button { Content = Services.Loc.Get(granted ? "PluginSettings_Revoke" : "PluginSettings_Allow"), Style = (Style)Application.Current.Resources["AAButtonStyle"] };
                button.Click += async (_, _) =>
                {
                    // Checks the grant again at click time instead of using the captured value, so
                    // the click acts on the current state.
                    if (p.Installed.IsGranted(permission))
                    {
                        await _host.RevokePermissionAsync(p, permission);
                        // A confirmation toast is shown only for revocation, not for granting.
                        _feedback.Toast(Severity.Success, Services.Loc.Get("Toast_PermissionRevoked_Title"),
                            Services.Loc.Format(RevokedMessage(permission), p.Name));
                    }
                    else
                        await _host.GrantPermissionAsync(p, permission);
                    // Rebuilds after the await so labels and status match the new grant.
                    Build();
                };
            }

            perm.Children.Add(Card(PermissionText.Line(permission),
                Services.Loc.Get(granted ? "PluginSettings_Granted" : "PluginSettings_Revoked"), button));
        }

        // The plugin's own settings are shown only while it is running; otherwise they count as
        // empty.
        var sections = p.State == PluginState.Running ? p.RegisteredSettings : Array.Empty<PluginSettingItem>();
        // What the author adds to their own settings, in the author's own groups.
        StackPanel? group = null;
        if (sections.Count == 0)
        {
            group = Group(Services.Loc.Format("PluginSettings_GroupPlugin", p.Name));
            group.Children.Add(Card(Services.Loc.Get("PluginSettings_Empty"), null, null));
        }

        // A Group item starts a new group; items before any Group go into a default group named
        // after the plugin. For [Toggle A, Group "Look", Choice B], A lands in the default group
        // and B under "Look". A Group with no following items leaves a header alone.
        foreach (var item in sections)
        {
            if (item.Kind == PluginSettingKind.Group)
                group = Group(item.Title);
            else
            {
                group ??= Group(Services.Loc.Format("PluginSettings_GroupPlugin", p.Name));
                group.Children.Add(Render(p, item));
            }
        }
    }

    /// <summary>
    /// Any permission not listed, including unknown ones, gets the notifications message.
    /// </summary>
    private static string RevokedMessage(string permission) => permission switch
    {
        "homeWidget" => "Toast_PermissionRevoked_HomeWidget",
        "files.userPicked" => "Toast_PermissionRevoked_Files",
        "legacyData" => "Toast_PermissionRevoked_LegacyData",
        _ => "Toast_PermissionRevoked_Notifications",
    };

    private FrameworkElement Render(PluginRuntime p, PluginSettingItem item)
    {
        // With no context, each control shows its default and the null-conditional writes do
        // nothing.
        var context = p.Context;
        FrameworkElement? control = null;
        switch (item.Kind)
        {
            case PluginSettingKind.Toggle:
                // Only a stored true turns the switch on; null or non-bool values show off.
                control = Toggle((context?.GetValue(item) as bool?) == true, on => context?.SetValue(item.Key, on));
                break;

            case PluginSettingKind.Choice:
                var current = context?.GetValue(item) as string;
                // FindIndex gives -1 when the stored value is null or not among the options;
                // Math.Max turns that into 0, so the first option appears selected.
                var index = Math.Max(0, item.Options.ToList().FindIndex(o => o.Value == current));
                // At most four options with labels totalling at most 40 characters get a segmented
                // control, e.g. "Low", "Medium", "High" is 13 characters; five options get a combo
                // box.
                if (item.Options.Count <= 4 && item.Options.Sum(o => o.Label.Length) <= 40)
                {
                    var seg = new Segmented();
                    foreach (var o in item.Options)
                        seg.Items.Add(new SegmentedItem { Content = o.Label });
                    seg.SelectedIndex = index;
                    seg.SelectionChanged += (_, _) =>
                    {
                        // The range check skips -1, which means nothing is selected.
                        if (seg.SelectedIndex >= 0 && seg.SelectedIndex < item.Options.Count)
                            context?.SetValue(item.Key, item.Options[seg.SelectedIndex].Value);
                    };
                    control = seg;
                    break;
                }

                var combo = new ComboBox { MinWidth = 180 };
                foreach (var o in item.Options)
                    combo.Items.Add(o.Label);
                combo.SelectedIndex = index;
                combo.SelectionChanged += (_, _) =>
                {
                    if (combo.SelectedIndex >= 0 && combo.SelectedIndex < item.Options.Count)
                        context?.SetValue(item.Key, item.Options[combo.SelectedIndex].Value);
                };
                control = combo;
                break;

            case PluginSettingKind.Number:
                // A stored value that is not a double shows as 0.
                var number = new NumberBox { Minimum = item.Min, Maximum = item.Max, Value = context?.GetValue(item) as double? ?? 0, SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Compact, MinWidth = 120 };
                number.ValueChanged += (_, e) =>
                {
                    // Clearing the box gives NaN, which is ignored. Other values are clamped
                    // before saving, e.g. with Min 1 and Max 10 a typed 15 stores 10.
                    if (!double.IsNaN(e.NewValue))
                        context?.SetValue(item.Key, Math.Clamp(e.NewValue, item.Min, item.Max));
                };
                control = number;
                break;

            case PluginSettingKind.Text:
                var text = new TextBox { Text = context?.GetValue(item) as string ?? "", MinWidth = 200 };
                // Every edit is written at once, one write per change.
                text.TextChanged += (_, _) => context?.SetValue(item.Key, text.Text);
                control = text;
                break;

            case PluginSettingKind.Secret:
                var secret = new PasswordBox
                {
                    MinWidth = 200,
                    PasswordRevealMode = PasswordRevealMode.Peek,
                    PlaceholderText = !string.IsNullOrEmpty(context?.Storage.GetSecret(item.Key)) ? Services.Loc.Get("PluginSettings_SecretSaved") : "",
                };
                // Gives assistive tools the setting title as the box's name.
                Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(secret, item.Title);
                // An empty box means we do not change the secret.
                secret.PasswordChanged += (_, _) =>
                {
                    if (secret.Password.Length > 0)
                        context?.SetSecretSetting(item.Key, secret.Password);
                };
                control = secret;
                break;

            case PluginSettingKind.Custom:
                // Custom sections return their own layout instead of being wrapped in a card.
                return RenderCustom(p, item);

            case PluginSettingKind.Button:
                var button = new Button { Content = item.ButtonLabel, Style = (Style)Application.Current.Resources["AAButtonStyle"] };
                button.Click += async (_, _) =>
                {
                    if (item.OnClick is not null)
                        await _host.GuardAsync(p, $"setting button {item.Title}", item.OnClick);
                };
                control = button;
                break;
        }

        // A kind not handled above leaves control null, giving a card without a control.
        return Card(item.Title, item.Description, control);
    }

    /// <summary>A full panel the plugin supplies, for things a control cannot say.</summary>
    private FrameworkElement RenderCustom(PluginRuntime p, PluginSettingItem item)
    {
        // An empty title drops both the heading and the top margin.
        var titled = item.Title.Length > 0;
        var stack = new StackPanel { Spacing = 8, Margin = new Thickness(0, titled ? 12 : 0, 0, 0) };
        if (titled)
        {
            stack.Children.Add(new TextBlock
            {
                Text = item.Title,
                Style = (Style)Application.Current.Resources["BodyStrongTextBlockStyle"],
                TextWrapping = TextWrapping.Wrap,
            });
        }

        if (item.Description?.Length > 0)
        {
            stack.Children.Add(new TextBlock
            {
                Text = item.Description,
                Style = (Style)Application.Current.Resources["CaptionTextBlockStyle"],
                Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AATextSecondaryBrush"],
                TextWrapping = TextWrapping.Wrap,
            });
        }

        FrameworkElement? view = null;
        if (item.CreateView is not null)
            _host.Guard(p, $"settings section {item.Title}", () => view = item.CreateView());
        view ??= new TextBlock
        {
            Text = Services.Loc.Get("PluginSettings_SectionFailed"),
            Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AATextSecondaryBrush"],
            TextWrapping = TextWrapping.Wrap,
        };
        stack.Children.Add(view);
        return stack;
    }

    /// <summary>
    /// Creates the panel and appends it to SectionsHost right away; callers then fill it.
    /// </summary>
    private StackPanel Group(string title)
    {
        var panel = new StackPanel { Spacing = 4, Margin = new Thickness(0, 0, 0, 24) };
        panel.Children.Add(new TextBlock
        {
            Text = title,
            Style = (Style)Application.Current.Resources["AASettingsGroupTitleStyle"],
            Margin = new Thickness(0, 0, 0, 4),
        });
        SectionsHost.Children.Add(panel);
        return panel;
    }

    private static SettingsCard Card(string title, string? description, FrameworkElement? control) => new()
    {
        Header = title,
        Description = description,
        Content = control,
    };

    private static ToggleSwitch Toggle(bool value, Action<bool> changed)
    {
        var toggle = new ToggleSwitch { IsOn = value };
        // Reads IsOn when the event fires, so the callback gets the new value.
        toggle.Toggled += (_, _) => changed(toggle.IsOn);
        return toggle;
    }

    private void OnBreadcrumbClicked(BreadcrumbBar sender, BreadcrumbBarItemClickedEventArgs args)
    {
        // Only the first crumb, the plugin name, navigates.
        if (args.Index != 0 || _runtime is not { } p)
            return;

        // Targets the first page registered to show in navigation, falling back to the placeholder
        // key.
        var page = p.RegisteredPages.FirstOrDefault(r => r.Registration.ShowInNavigation)?.HostKey ?? p.PlaceholderKey;
        // If the previous back-stack entry already shows that page, it goes back instead of
        // pushing a duplicate; BackStack[^1] is read only when CanGoBack is true.
        if (Frame.CanGoBack && Frame.BackStack[^1].Parameter is string back && back == page)
            Frame.GoBack();
        else
            (Application.Current as App)?.MainWindow?.NavigateTo(page);
    }
}

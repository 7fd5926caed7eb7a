using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;
using Windows.UI.Core;

namespace ArtistAssistant.App.Pages;

/// <summary>
/// The first-run setup wizard, shown in place of the workspace until setup has
/// been completed or skipped. It is a page, so it stays inside the navigation
/// tree and handles drag-and-drop like any other page.
///
/// Three steps: a welcome, a theme-accent pick, and the plugin install step —
/// which is how a first-time user meets the plugin system (<see cref="InstallFlow"/>).
/// </summary>
public sealed partial class FirstRunPage : Page
{
    readonly ISettingsService _settings = App.GetService<ISettingsService>();
    readonly LayoutService _layout = App.GetService<LayoutService>();
    readonly IMotion _motion = App.GetService<IMotion>();

    bool _syncingAccent;

    public int Step { get; private set; }

    public FirstRunPage()
    {
        InitializeComponent();

        // Every accent pick is written to settings as it is made, so the
        // theme previews while the wizard is still open.
        Scroller.SizeChanged += (_, e) => Host.MinHeight = e.NewSize.Height;
        Accents.RegisterPropertyChangedCallback(AccentPicker.SelectedIndexProperty,
            (_, _) => OnAccentPicked());
        SyncAccent();
        ApplyLayout();
        // The first step appears without the entrance animation. Only later step changes animate.
        ShowStep(1, animate: false);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Service events are hooked on arrival and unhooked in OnNavigatedFrom, so a page left
        // behind stops reacting to layout and settings changes.
        _layout.Changed += OnLayoutChanged;
        _settings.Changed += OnSettingsChanged;
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        _layout.Changed -= OnLayoutChanged;
        _settings.Changed -= OnSettingsChanged;
    }

    static MainWindow Window => ((App)global::Microsoft.UI.Xaml.Application.Current).MainWindow;

    // ── Steps ──────────────────────────────────────────────────────

    public void ShowStep(int step, bool animate = true)
    {
        // A step outside 1–3 is clamped to the nearest end, so Back from step 1 stays on step 1.
        Step = Math.Clamp(step, 1, 3);

        Step1.Visibility = Step == 1 ? Visibility.Visible : Visibility.Collapsed;
        Step2.Visibility = Step == 2 ? Visibility.Visible : Visibility.Collapsed;
        Step3.Visibility = Step == 3 ? Visibility.Visible : Visibility.Collapsed;

        BackButton.Visibility = Step > 1 ? Visibility.Visible : Visibility.Collapsed;
        NextButton.Content = Loc.Get(Step switch { 1 => "FirstRun_GetStarted", 2 => "FirstRun_Next", _ => "FirstRun_Skip" });

        // The final step's primary is the accent button itself, so there is
        // exactly one accent button on it and its action reads as one.
        NextButton.Style = (Style)global::Microsoft.UI.Xaml.Application.Current.Resources[
            Step == 3 ? "AAButtonStyle" : "AAAccentButtonStyle"];

        AutomationProperties.SetName(Dots, Loc.Format("FirstRun_StepLabel", Step, 3));
        var accent = (Brush)global::Microsoft.UI.Xaml.Application.Current.Resources["AAAccentBrush"];
        var inactive = (Brush)global::Microsoft.UI.Xaml.Application.Current.Resources["AAStrokeStrongBrush"];
        foreach (var (dot, i) in new[] { (Dot1, 1), (Dot2, 2), (Dot3, 3) })
        {
            // The current step's dot stretches to 22 wide in the accent brush. The others stay 6
            // wide in the stroke brush.
            dot.Width = i == Step ? 22 : 6;
            dot.Background = i == Step ? accent : inactive;
        }

        if (animate) AnimateIn();
        FocusPrimary();
    }

    public void FocusPrimary()
    {
        // Deferred one pass so the focus lands after the element is actually
        // visible — focusing a just-shown control is a no-op.
        var target = Step == 3 ? InstallButton : NextButton;
        if (target.IsLoaded)
            DispatcherQueue.TryEnqueue(() => target.Focus(FocusState.Programmatic));
        else
            target.Loaded += (_, _) =>
                DispatcherQueue.TryEnqueue(() => target.Focus(FocusState.Programmatic));
    }

    // ── Motion ─────────────────────────────────────────────────────
    //
    // Step entrance: the new step rises and fades in, longer than a routine
    // transition. Skipped outright at Motion 0.

    void AnimateIn()
    {
        var duration = _motion.Slow;
        // A zero Slow duration (Motion 0) skips the entrance entirely. The step then shows at its
        // resting opacity and position.
        if (duration == TimeSpan.Zero) return;

        // Translation must be enabled on the element before the "Translation" property can be
        // animated on its visual.
        ElementCompositionPreview.SetIsTranslationEnabled(StepContent, true);
        var visual = ElementCompositionPreview.GetElementVisual(StepContent);
        var compositor = visual.Compositor;

        var opacity = compositor.CreateScalarKeyFrameAnimation();
        opacity.InsertKeyFrame(0f, 0f);
        opacity.InsertKeyFrame(1f, 1f, _motion.Decelerate(compositor));
        opacity.Duration = duration;

        var rise = compositor.CreateVector3KeyFrameAnimation();
        // The step starts 16 px below its resting place and rises to zero offset while fading in.
        rise.InsertKeyFrame(0f, new System.Numerics.Vector3(0f, 16f, 0f));
        rise.InsertKeyFrame(1f, System.Numerics.Vector3.Zero, _motion.Decelerate(compositor));
        rise.Duration = duration;

        visual.StartAnimation("Opacity", opacity);
        visual.StartAnimation("Translation", rise);
    }

    // ── Navigation through the wizard ──────────────────────────────

    void OnNextClick(object sender, RoutedEventArgs e)
    {
        // On step 3 the primary button reads "Skip" and leaves setup for the home view without
        // installing anything.
        if (Step < 3) ShowStep(Step + 1);
        else Window.FinishFirstRun("home");
    }

    void OnBackClick(object sender, RoutedEventArgs e) => ShowStep(Step - 1);

    void OnInstallClick(object sender, RoutedEventArgs e)
    {
        // The wizard is closed into the plugins view before the picker opens, so the chosen
        // package installs where the plugin list is shown.
        Window.FinishFirstRun("plugins");
        App.GetService<InstallFlow>().PickAndInstallAsync();
    }

    // ── Drag and drop ──────────────────────────────────────────────

    void OnDragOver(object sender, DragEventArgs e)
    {
        // Drops are only offered on the plugin step. On the other steps AcceptedOperation stays
        // unset, so the cursor shows no drop.
        if (Step != 3 || !e.DataView.Contains(StandardDataFormats.StorageItems)) return;
        e.AcceptedOperation = DataPackageOperation.Copy;
        e.DragUIOverride.Caption = Loc.Get("PluginManager_DropActive");
    }

    async void OnDrop(object sender, DragEventArgs e)
    {
        if (Step != 3 || !e.DataView.Contains(StandardDataFormats.StorageItems)) return;

        var items = await e.DataView.GetStorageItemsAsync();
        // A file with the .aaplugin extension, compared case-insensitively, wins. Otherwise the
        // first dropped file of any type is passed on and judged by the install flow. Folders are
        // never chosen, and a drop holding only folders does nothing.
        var package = items.OfType<Windows.Storage.StorageFile>()
            .FirstOrDefault(f => f.FileType.Equals(".aaplugin", StringComparison.OrdinalIgnoreCase))
            ?? items.OfType<Windows.Storage.StorageFile>().FirstOrDefault();
        if (package is null) return;

        // Setup is finished before the file is handed over, so the install
        // runs in the plugins view rather than behind the wizard.
        Window.FinishFirstRun("plugins");
        await App.GetService<InstallFlow>().InstallAsync(package.Path);
    }

    // ── Accent ─────────────────────────────────────────────────────
    //
    // The page writes its choice to settings on every pick, so the theme
    // previews at once. Backing out of setup keeps the choice.

    void OnAccentPicked()
    {
        if (_syncingAccent) return;
        int index = Accents.SelectedIndex;
        // A cleared selection (-1), or an index with no matching AccentColor member, is ignored,
        // so settings only ever receive a defined accent.
        if (index < 0 || !Enum.IsDefined((AccentColor)index)) return;

        _settings.Update(s => s.Appearance.Accent = (AccentColor)index);
    }

    /// <summary>Re-reads the ring from settings — used on first show and whenever
    /// the saved accent changes.</summary>
    void SyncAccent()
    {
        // The flag is raised around the programmatic write because setting SelectedIndex fires the
        // picker callback. Without it, syncing from settings would write the same value straight
        // back through OnAccentPicked.
        _syncingAccent = true;
        Accents.SelectedIndex = (int)_settings.Current.Appearance.Accent;
        _syncingAccent = false;
    }

    void OnSettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        // Only an accent change re-syncs the ring. Other settings updates leave the current
        // selection alone.
        if (e.Previous.Appearance.Accent != e.Current.Appearance.Accent) SyncAccent();
    }

    // ── Layout ─────────────────────────────────────────────────────

    void OnLayoutChanged(object? sender, Breakpoint e) => ApplyLayout();

    /// <summary>
    /// Compact layouts get 8 px card padding on every side. All other breakpoints get 32 px.
    /// </summary>
    void ApplyLayout() => Card.Padding = new Thickness(_layout.Current == Breakpoint.Compact ? 8 : 32);
}

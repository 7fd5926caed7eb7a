/*
 * Keeps the app-wide WinUI resources in step with the appearance settings: accent colour, window
 * material and list density. Initialize recolours the text brushes from the app's own text tokens,
 * then applies the accent and density. AttachWindow supplies the window and root panel that
 * material needs. After that, OnSettingsChanged reapplies only the parts of Appearance that
 * differ. Colours are written by finding each keyed brush in the top-level, theme and merged
 * dictionaries and mutating it in place, so controls already holding those brushes repaint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArtistAssistant.Core.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Color = Windows.UI.Color;

namespace ArtistAssistant.App.Services;

public sealed class ThemeService : IThemeService
{
    private readonly ISettingsService _settings;
    private readonly ILogger<ThemeService> _logger;
    /// <summary>
    /// Both stay null until AttachWindow runs, and ApplyMaterial does nothing while either is null.
    /// </summary>
    private Window? _window;
    private Panel? _root;

    public ThemeService(ISettingsService settings, ILogger<ThemeService> logger)
    {
        _settings = settings;
        _logger = logger;
        // The subscription starts at construction, so settings changes arrive even before
        // Initialize or AttachWindow. A material change made before attaching is dropped, but
        // AttachWindow then applies the current material anyway.
        _settings.Changed += OnSettingsChanged;
    }

    /// <summary>
    /// This is the unmixed palette colour, not the darker Base shade written to SystemAccentColor.
    /// </summary>
    public Color CurrentAccent { get; private set; }

    /// <summary>
    /// This counts brush instances, not keys: a key found in the top-level dictionary and in both
    /// Light and Dark counts three times.
    /// </summary>
    public int RecoloredBrushCount { get; private set; }

    /// <summary>
    /// 32 for Compact and 36 for anything else, from the first ApplyDensity on.
    /// </summary>
    public double NavItemHeight { get; private set; } = 36;

    public event EventHandler? AccentChanged;

    /// <summary>
    /// DensityChanged fires only for changes arriving through settings, never from Initialize.
    /// </summary>
    public event EventHandler? DensityChanged;

    public void Initialize()
    {
        var total = 0;
        // Each brush takes the token's RGB with the table's alpha, so
        // TextOnAccentFillColorSecondaryBrush keeps the on-accent hue at alpha 179 of 255.
        foreach (var (key, token, alpha) in TextBrushes)
        {
            // The cast requires the resource under this key to be a Color.
            var color = Token(token);
            total += Recolor(key, Color.FromArgb(alpha, color.R, color.G, color.B));
        }
        _logger.LogInformation("Recolored {Count} WinUI text brushes", total);
        // Accent raises AccentChanged here, while density is applied silently because nothing
        // could have been laid out with another height yet.
        ApplyAccent(_settings.Current.Appearance.Accent);
        ApplyDensity(_settings.Current.Appearance.Density, raise: false);
    }

    public void AttachWindow(Window window, Panel root)
    {
        _window = window;
        _root = root;
        // Material is applied here rather than in Initialize because it needs the window and root
        // panel.
        ApplyMaterial(_settings.Current.Appearance.Material);
    }

    /// <summary>The colour a palette entry stands for in the active theme.</summary>
    public Color ColorOf(AccentColor accent) => Token($"AAAccent{accent}Color");

    private void OnSettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        var previous = e.Previous.Appearance;
        var current = e.Current.Appearance;

        // Each part is compared separately, so changing only density leaves the accent brushes and
        // backdrop untouched.
        if (previous.Accent != current.Accent) ApplyAccent(current.Accent);
        if (previous.Material != current.Material) ApplyMaterial(current.Material);
        if (previous.Density != current.Density) ApplyDensity(current.Density, raise: true);
    }

    private void ApplyAccent(AccentColor accent)
    {
        // The palette value is formatted into the token key; a value named Blue would read
        // "AAAccentBlueColor".
        var actual = ColorOf(accent);
        CurrentAccent = actual;

        // WinUI derives six shades from the accent; recompute them so controls that
        // use every `SystemAccent*` token follow the new hue too.
        var derived = new Dictionary<Shade, Color>
        {
            [Shade.Exact] = actual,
            [Shade.Light3] = Mix(actual, Colors.White, 0.25),
            [Shade.Light2] = actual,
            [Shade.Light1] = Mix(actual, Colors.Black, 0.15),
            [Shade.Base] = Mix(actual, Colors.Black, 0.30),
            [Shade.Dark1] = Mix(actual, Colors.Black, 0.45),
            [Shade.Dark2] = Mix(actual, Colors.Black, 0.60),
            [Shade.Dark3] = Mix(actual, Colors.Black, 0.75),
        };

        var dictionary = Application.Current.Resources;
        // The chosen colour itself becomes Light2, and SystemAccentColor gets the 30% darker Base.
        // For a red channel of 200, Base gives round(200 − 200 × 0.30) = 140, and Light3 gives
        // round(200 + 55 × 0.25) = 214.
        dictionary["SystemAccentColor"] = derived[Shade.Base];
        dictionary["SystemAccentColorLight1"] = derived[Shade.Light1];
        dictionary["SystemAccentColorLight2"] = derived[Shade.Light2];
        dictionary["SystemAccentColorLight3"] = derived[Shade.Light3];
        dictionary["SystemAccentColorDark1"] = derived[Shade.Dark1];
        dictionary["SystemAccentColorDark2"] = derived[Shade.Dark2];
        dictionary["SystemAccentColorDark3"] = derived[Shade.Dark3];

        // The actual selection, for the places that build with it rather than with a
        // named shade of it.
        dictionary["AAAccentColor"] = actual;

        // Each table entry picks its shade, and AAAccentBrush then gets the exact selection, added
        // to the same count.
        var count = 0;
        foreach (var (key, shade) in AccentBrushes)
        {
            count += Recolor(key, derived[shade]);
        }
        count += Recolor("AAAccentBrush", actual);
        RecoloredBrushCount = count;

        _logger.LogInformation("Accent {Accent} applied to {Count} brushes", accent, count);
        // The event fires after every resource is written, so handlers reading CurrentAccent or
        // the dictionaries see the new values.
        AccentChanged?.Invoke(this, EventArgs.Empty);
    }

    private void ApplyMaterial(WindowMaterial material)
    {
        if (_window is null || _root is null)
        {
            return;
        }

        // Solid, and any value not listed, removes the system backdrop.
        _window.SystemBackdrop = material switch
        {
            WindowMaterial.Mica => new MicaBackdrop { Kind = Microsoft.UI.Composition.SystemBackdrops.MicaKind.Base },
            WindowMaterial.MicaAlt => new MicaBackdrop { Kind = Microsoft.UI.Composition.SystemBackdrops.MicaKind.BaseAlt },
            WindowMaterial.Acrylic => new DesktopAcrylicBackdrop(),
            _ => null,
        };

        // Only Solid paints the root with a resource brush. The other materials make the root
        // transparent so the backdrop shows through it.
        _root.Background = material == WindowMaterial.Solid
            ? (Brush)Application.Current.Resources["AASolidBackgroundBrush"]
            : new SolidColorBrush(Colors.Transparent);

        _logger.LogInformation("Window material {Material}", material);
    }

    private void ApplyDensity(Density density, bool raise)
    {
        NavItemHeight = density == Density.Compact ? 32 : 36;

        var dictionary = Application.Current.Resources;
        dictionary["NavigationViewItemOnLeftMinHeight"] = NavItemHeight;
        // Compact sets both heights to 32; otherwise navigation items get 36 and list items 40.
        dictionary["ListViewItemMinHeight"] = density == Density.Compact ? 32d : 40d;

        if (raise)
        {
            DensityChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Replaces a brush's colour, wherever the key appears in any theme's dictionaries.</summary>
    private static int Recolor(string key, Color color)
    {
        // Brush types not matched below are left alone and not counted. A key found nowhere
        // returns 0.
        var count = 0;
        foreach (var resource in FindAll(Application.Current.Resources, key))
        {
            switch (resource)
            {
                case SolidColorBrush solid:
                    // The existing brush object is changed rather than replaced, which is what
                    // lets controls already bound to it update.
                    solid.Color = color;
                    count++;
                    break;

                case AcrylicBrush acrylic:
                    acrylic.TintColor = color;
                    acrylic.FallbackColor = color;
                    count++;
                    break;

                // A gradient only has its first stop recoloured, and an empty gradient is skipped.
                case LinearGradientBrush gradient when gradient.GradientStops.Count > 0:
                    gradient.GradientStops[0].Color = color;
                    count++;
                    break;
            }
        }
        return count;
    }

    /// <summary>Finds every resource under a key, top-level first and then per theme.</summary>
    private static IEnumerable<object> FindAll(ResourceDictionary dictionary, string key)
    {
        // The search is lazy and recursive: own entry, then Default, Light and Dark theme
        // dictionaries, then each merged dictionary with the same order inside it.
        if (dictionary.TryGetValue(key, out var own))
        {
            yield return own;
        }

        // Only the Default, Light and Dark theme dictionaries are searched, so a key that exists only
        // under another theme is never recoloured.
        foreach (var theme in new[] { "Default", "Light", "Dark" })
        {
            // A theme entry that is not a ResourceDictionary is ignored.
            if (dictionary.ThemeDictionaries.TryGetValue(theme, out var md) &&
                md is ResourceDictionary themed)
            {
                foreach (var resource in FindAll(themed, key))
                {
                    yield return resource;
                }
            }
        }

        // Then the merged dictionaries.
        foreach (var merged in dictionary.MergedDictionaries)
        {
            foreach (var resource in FindAll(merged, key))
            {
                yield return resource;
            }
        }
    }

    /// <summary>
    /// Lookups start at the application's top-level dictionary, so a token only needs to be visible
    /// from there.
    /// </summary>
    private static Color Token(string key) => (Color)Application.Current.Resources[key];

    /// <summary>
    /// Mix interpolates each channel linearly: t = 0 returns from, and t = 1 returns to. Alpha is
    /// always forced to 255, and with t between 0 and 1 every channel stays within a byte.
    /// </summary>
    private static Color Mix(Color from, Color to, double t) => Color.FromArgb(
        255,
        (byte)Math.Round(from.R + (to.R - from.R) * t),
        (byte)Math.Round(from.G + (to.G - from.G) * t),
        (byte)Math.Round(from.B + (to.B - from.B) * t));

    /// <summary>
    /// The brushes that show "where you are" and "what is interactive" — everything a user
    /// reads as an accent.
    /// </summary>
    private static readonly (string Key, Shade Shade)[] AccentBrushes =
    [
        ("AccentFillColorDefaultBrush", Shade.Light2),
        ("AccentFillColorSecondaryBrush", Shade.Light2),
        ("AccentFillColorTertiaryBrush", Shade.Light2),
        ("AccentFillColorSelectedTextBackgroundBrush", Shade.Base),
        ("AccentTextFillColorPrimaryBrush", Shade.Exact),
        ("AccentTextFillColorSecondaryBrush", Shade.Exact),
        ("AccentTextFillColorTertiaryBrush", Shade.Light1),
        ("AccentAAFillColorDefaultBrush", Shade.Light2),
        ("AccentAAFillColorSecondaryBrush", Shade.Light3),
        ("AccentAAFillColorTertiaryBrush", Shade.Light1),
        ("SystemFillColorAttentionBrush", Shade.Exact),
        ("SystemControlBackgroundAccentBrush", Shade.Base),
        ("SystemControlDisabledAccentBrush", Shade.Base),
        ("SystemControlRevealFocusVisualBrush", Shade.Base),
        ("SystemControlForegroundAccentBrush", Shade.Exact),
        ("SystemControlHighlightAccentBrush", Shade.Base),
        ("SystemControlHighlightAltAccentBrush", Shade.Base),
        ("SystemControlHighlightAltListAccentHighBrush", Shade.Base),
        ("SystemControlHighlightAltListAccentLowBrush", Shade.Base),
        ("SystemControlHighlightAltListAccentMediumBrush", Shade.Base),
        ("SystemControlHighlightListAccentHighBrush", Shade.Base),
        ("SystemControlHighlightListAccentLowBrush", Shade.Base),
        ("SystemControlHighlightListAccentMediumBrush", Shade.Base),
        ("SystemControlHighlightListAccentVeryHighBrush", Shade.Base),
        ("SystemControlHighlightListAccentMediumLowBrush", Shade.Base),
        ("SystemControlHyperlinkTextBrush", Shade.Exact),
        ("ContentDialogBorderThemeBrush", Shade.Base),
        ("SystemControlBackgroundAccentRevealBorderBrush", Shade.Base),
        ("SystemControlHighlightAccentRevealBorderBrush", Shade.Base),
        ("SystemControlHighlightAccentRevealBackgroundBrush", Shade.Base),
        ("SystemControlHighlightAccent3RevealBackgroundBrush", Shade.Dark3),
        ("SystemControlHighlightAccent3RevealAccent2BackgroundBrush", Shade.Dark3),
        ("SystemControlHighlightAccent2RevealBackgroundBrush", Shade.Dark2),
        ("AccentAcrylicBackgroundFillColorDefaultBrush", Shade.Dark1),
        ("AccentAcrylicInAppFillColorDefaultBrush", Shade.Dark1),
        ("AccentAcrylicBackgroundFillColorBaseBrush", Shade.Dark2),
        ("AccentAcrylicInAppFillColorBaseBrush", Shade.Dark2),
        ("SystemControlAccentAcrylicWindowAccentMediumHighBrush", Shade.Base),
        ("SystemControlAccentAcrylicElementAccentMediumHighBrush", Shade.Base),
        ("SystemControlAccentDark1AcrylicWindowAccentDark1Brush", Shade.Dark1),
        ("SystemControlAccentDark1AcrylicElementAccentDark1Brush", Shade.Dark1),
        ("SystemControlAccentDark2AcrylicWindowAccentDark2MediumHighBrush", Shade.Dark2),
        ("SystemControlAccentDark2AcrylicElementAccentDark2MediumHighBrush", Shade.Dark2),
        ("TextControlElevationBorderFocusedBrush", Shade.Light2),
    ];

    /// <summary>
    /// The text brushes that take their colour from the app's own text tokens, each with
    /// its own alpha.
    /// </summary>
    private static readonly (string Key, string Token, byte Alpha)[] TextBrushes =
    [
        ("TextFillColorPrimaryBrush", "AATextPrimaryColor", 255),
        ("TextFillColorSecondaryBrush", "AATextSecondaryColor", 255),
        ("TextFillColorTertiaryBrush", "AATextTertiaryColor", 255),
        ("TextFillColorDisabledBrush", "AATextDisabledColor", 255),
        // On-accent text uses one token; only its secondary level softens.
        ("TextOnAccentFillColorPrimaryBrush", "AATextOnAccentColor", 255),
        ("TextOnAccentFillColorSecondaryBrush", "AATextOnAccentColor", 179),
    ];

    /// <summary>Which of the seven derived shades an accent-based brush wants.</summary>
    private enum Shade { Exact, Base, Light1, Light2, Light3, Dark1, Dark2, Dark3 }
}

/*
 * Manages theming: initialization, attaching a window with its root panel, accent colors,
 * navigation item height and the recolored brush count. It raises events when the accent or
 * density changes.
 */
using ArtistAssistant.Core.Settings;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;

namespace ArtistAssistant.App.Services;

public interface IThemeService
{
    void Initialize();
    void AttachWindow(Window window, Panel root);
    Windows.UI.Color ColorOf(AccentColor accent);
    Windows.UI.Color CurrentAccent { get; }
    double NavItemHeight { get; }
    int RecoloredBrushCount { get; }
    event EventHandler AccentChanged;
    event EventHandler DensityChanged;
}

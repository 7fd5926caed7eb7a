/*
 * Supplies animation settings: whether motion is enabled, a scale of durations from Faster to
 * Slow, and easing functions built for a given compositor. It also provides page and drill-in
 * transitions, and raises Changed when these change.
 */
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml.Media.Animation;
using System;

namespace ArtistAssistant.App.Services;

public interface IMotion
{
    bool Enabled { get; }
    TimeSpan Faster { get; }
    TimeSpan Fast { get; }
    TimeSpan Normal { get; }
    TimeSpan Slow { get; }
    CompositionEasingFunction Decelerate(Compositor c);
    CompositionEasingFunction Accelerate(Compositor c);
    NavigationTransitionInfo PageTransition { get; }
    NavigationTransitionInfo DrillInTransition { get; }
    event EventHandler Changed;
}

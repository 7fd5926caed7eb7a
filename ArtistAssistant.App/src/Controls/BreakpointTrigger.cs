using ArtistAssistant.App.Services;
using ArtistAssistant.Sdk;
using Microsoft.UI.Xaml;

namespace ArtistAssistant.App.Controls;

/// A state trigger that is active when the current layout breakpoint sits
/// between Min and Max inclusive.
public sealed class BreakpointTrigger : StateTriggerBase
{
    public static readonly DependencyProperty MinProperty =
        DependencyProperty.Register(nameof(Min), typeof(Breakpoint), typeof(BreakpointTrigger),
            new PropertyMetadata(Breakpoint.Compact, (d, _) => ((BreakpointTrigger)d).Update()));

    public static readonly DependencyProperty MaxProperty =
        DependencyProperty.Register(nameof(Max), typeof(Breakpoint), typeof(BreakpointTrigger),
            new PropertyMetadata(Breakpoint.Expanded, (d, _) => ((BreakpointTrigger)d).Update()));

    /// Smallest breakpoint this state applies at (inclusive).
    public Breakpoint Min { get => (Breakpoint)GetValue(MinProperty); set => SetValue(MinProperty, value); }

    /// Largest breakpoint this state applies at (inclusive).
    public Breakpoint Max { get => (Breakpoint)GetValue(MaxProperty); set => SetValue(MaxProperty, value); }

    public BreakpointTrigger()
    {
        if (LayoutService.Instance is { } layout)
        {
            // The handler holds the trigger only weakly, so the layout service's event does not
            // keep discarded triggers alive; the first change after collection unsubscribes it.
            var weak = new WeakReference<BreakpointTrigger>(this);
            EventHandler<Breakpoint>? handler = null;
            handler = (_, _) =>
            {
                if (weak.TryGetTarget(out var trigger)) trigger.Update();
                else layout.Changed -= handler;
            };
            layout.Changed += handler;
        }
        Update();
    }

    private void Update()
    {
        // With no layout service instance the trigger treats the width as Expanded and never
        // updates again.
        var current = LayoutService.Instance?.Current ?? Breakpoint.Expanded;
        // The check compares enum order, so it relies on Breakpoint values rising from narrow to
        // wide; with Min above Max the state is never active.
        SetActive(current >= Min && current <= Max);
    }
}

using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Services;

/// <summary>The main window's width and its breakpoint; MainWindow feeds it every size change.</summary>
public sealed class LayoutService
{
    public LayoutService() => Instance = this;

    /// <summary>The one instance, for controls that XAML creates without the container.</summary>
    public static LayoutService? Instance { get; private set; }

    public Breakpoint Current { get; private set; } = Breakpoint.Expanded;
    public double WindowWidth { get; private set; }

    public event EventHandler<Breakpoint>? Changed;
    public event EventHandler<double>? WidthChanged;

    /// <summary>Raises WidthChanged for a new width, and Changed when it crosses a breakpoint.</summary>
    public void Update(double width)
    {
        if (width == WindowWidth) return;
        WindowWidth = width;
        WidthChanged?.Invoke(this, width);
        var breakpoint = Breakpoints.FromWidth(width);
        if (breakpoint == Current) return;
        Current = breakpoint;
        Changed?.Invoke(this, breakpoint);
    }
}

namespace ArtistAssistant.Sdk;

public interface ILayout
{
    Breakpoint Current { get; }
    double WindowWidth { get; }
    LayoutDensity Density { get; }
    double PageMargin { get; }
    event EventHandler<Breakpoint> Changed;
    event EventHandler DensityChanged;
}

/// <summary>The window's width class, rising from narrow to wide (callers compare the values).</summary>
public enum Breakpoint { Compact, Medium, Expanded }

public enum LayoutDensity { Compact, Comfortable }

public static class Breakpoints
{
    /// <summary>Compact below 641 wide, Medium below 1008, Expanded from 1008.</summary>
    public static Breakpoint FromWidth(double width)
        => width < 641 ? Breakpoint.Compact : width < 1008 ? Breakpoint.Medium : Breakpoint.Expanded;
}

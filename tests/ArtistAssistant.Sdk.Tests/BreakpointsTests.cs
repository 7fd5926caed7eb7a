/*
 * Checks that Breakpoints.FromWidth gives Compact up to 640, Medium from 641 to 1007, and Expanded
 * from 1008.
 */
namespace ArtistAssistant.Sdk.Tests;

public class BreakpointsTests
{
    [Theory]
    [InlineData(640, Breakpoint.Compact)]
    [InlineData(641, Breakpoint.Medium)]
    [InlineData(1007, Breakpoint.Medium)]
    [InlineData(1008, Breakpoint.Expanded)]
    public void FromWidth_splits_the_scale_at_641_and_1008(double width, Breakpoint expected)
        => Assert.Equal(expected, Breakpoints.FromWidth(width));
}

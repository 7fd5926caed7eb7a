/*
 * Checks the host's plugin rules: semantic version ordering and parsing, whether a plugin's SDK
 * version suits the host's, which package files the host supplies itself, and how navigation order
 * is sorted and moved. Each test feeds table rows through one static helper and asserts the
 * outcome.
 */
using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Tests;

public class VersionTests
{
    /// <summary>
    /// Each row pairs a lower and a higher version. Numeric prerelease identifiers rank below
    /// alphanumeric ones ("2" &lt; "alpha"), and "alpha.2" &lt; "alpha.10" because the numbers are
    /// compared as numbers. A release that carries only build metadata ranks above any prerelease,
    /// and 1.9.9 &lt; 1.10.0.
    /// </summary>
    [Theory]
    [InlineData("1.0.0-alpha", "1.0.0-alpha.1")]
    [InlineData("1.0.0-alpha.2", "1.0.0-alpha.10")]
    [InlineData("1.0.0-2", "1.0.0-alpha")]
    [InlineData("1.0.0-rc-1", "1.0.0+build-5")]
    [InlineData("1.9.9", "1.10.0")]
    public void SemVersionsOrderBySemverRules(string lower, string higher)
    {
        var (a, b) = (SemVersion.Parse(lower), SemVersion.Parse(higher));
        // The last clause compares against a freshly parsed copy, so equality has to come from the
        // value, not the instance.
        Assert.True(a < b && b > a && a.CompareTo(SemVersion.Parse(lower)) == 0);
    }

    /// <summary>
    /// The rows are a leading zero, only two parts, an empty prerelease identifier, and a component
    /// too large to accept.
    /// </summary>
    [Theory]
    [InlineData("01.0.0")]
    [InlineData("1.0")]
    [InlineData("1.0.0-a..b")]
    [InlineData("1.0.99999999999")]
    public void MalformedSemVersionsAreRefused(string text) => Assert.False(SemVersion.TryParse(text, out _));

    /// <summary>
    /// Only a plugin SDK of the host's major and no newer minor passes: "1.9" is newer than host
    /// "1.8", and "0.9" has another major. A three-part "1.2.3" is refused too.
    /// </summary>
    [Theory]
    [InlineData("1.0", "1.8", true)]
    [InlineData("1.9", "1.8", false)]
    [InlineData("0.9", "1.8", false)]
    [InlineData("1.2.3", "1.8", false)]
    public void SdkCompatibleOnlyWithinTheHostsMajor(string plugin, string host, bool compatible)
        => Assert.Equal(compatible, SdkCompatibility.IsCompatible(plugin, host));

    [Theory]
    [InlineData("lib/ArtistAssistant.Sdk.dll", true)]
    [InlineData("lib/Microsoft.Extensions.Logging.Abstractions.dll", true)]
    [InlineData("lib/Microsoft.Extensions.Logging.dll", false)]
    [InlineData("Demo.runtimeconfig.json", true)]
    [InlineData("lib/de/Demo.resources.dll.mui", true)]
    [InlineData("lib/Demo.dll", false)]
    public void HostFilesAreRecognisedByName(string file, bool host) => Assert.Equal(host, HostProvidedAssemblies.IsHostFile(file));

    [Fact]
    public void NavOrderSortsBySavedOrderAndMovesKeepAbsentIds()
    {
        // Saved ids match case-insensitively, and unsaved ids keep their shown order after them.
        // The saved id "gone", absent from the shown list, is ignored.
        Assert.Equal(["c", "home", "a", "b"], NavOrder.Sort(["home", "a", "b", "c"], x => x, ["C", "HOME", "gone"]));

        string[] shown = ["c", "home", "a", "b"], saved = ["c", "gone"];
        // Moving "a" up swaps it with "home" in shown order, and "gone" survives at the end.
        // Moving the last item down is a no-op that returns the saved order.
        Assert.Equal(["c", "a", "home", "b", "gone"], NavOrder.Move(saved, shown, "a", -1));
        Assert.Equal(saved, NavOrder.Move(saved, shown, "b", +1));
    }
}

/*
 * Parses MAJOR.MINOR.PATCH strings with an optional prerelease tag into an immutable record and
 * orders them by semver precedence. TryParse drops any build metadata after '+', splits the
 * prerelease at the first '-', and validates both halves. Parse wraps TryParse and throws
 * FormatException on failure. CompareTo compares the three numbers and then the prerelease
 * identifiers, and the four comparison operators are built on it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// Semantic versioning (semver.org): x.y.z with optional - PRERELEASE metadata.
/// </summary>
public sealed record SemVersion(int Major, int Minor, int Patch, string? Prerelease = null)
    : IComparable<SemVersion>
{
    public static bool TryParse(string? text, [NotNullWhen(true)] out SemVersion? version)
    {
        version = null;
        if (string.IsNullOrWhiteSpace(text)) return false;
        // Build metadata after + is legal and never affects precedence.
        var s = text.Trim();
        var plus = s.IndexOf('+');
        if (plus >= 0) s = s[..plus];

        string? prerelease = null;
        // Only the first '-' splits, so '1.0.0-rc-1' gives the prerelease 'rc-1', and its hyphen
        // passes the identifier check below.
        var dash = s.IndexOf('-');
        if (dash >= 0)
        {
            prerelease = s[(dash + 1)..];
            s = s[..dash];
            if (prerelease.Length == 0 || prerelease.Split('.').Any(p =>
                p.Length == 0 || !p.All(c => char.IsAsciiLetterOrDigit(c) || c == '-')))
                return false;
        }

        var parts = s.Split('.');
        if (parts.Length != 3) return false;
        var numbers = new int[3];
        for (var i = 0; i < 3; i++)
        {
            // Rejects signs, empty parts and leading zeros, so '01.2.3' fails while '0.2.3'
            // passes; int.TryParse then fails on values past int.MaxValue.
            if (parts[i].Length == 0 || !parts[i].All(char.IsAsciiDigit) ||
                (parts[i].Length > 1 && parts[i][0] == '0')) return false;
            if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i])) return false;
        }
        version = new SemVersion(numbers[0], numbers[1], numbers[2], prerelease);
        return true;
    }

    public static SemVersion Parse(string text)
        => TryParse(text, out var v) ? v! : throw new FormatException($"'{text}' is not a semantic version (MAJOR.MINOR.PATCH).");

    public int CompareTo(SemVersion? other)
    {
        // Any version sorts after null.
        if (other is null) return 1;
        int c;
        if ((c = Major.CompareTo(other.Major)) != 0) return c;
        if ((c = Minor.CompareTo(other.Minor)) != 0) return c;
        if ((c = Patch.CompareTo(other.Patch)) != 0) return c;

        // A release outranks its own prerelease (1.0.0 > 1.0.0-beta).
        if (Prerelease is null) return other.Prerelease is null ? 0 : 1;
        if (other.Prerelease is null) return -1;

        var mine = Prerelease.Split('.');
        var theirs = other.Prerelease.Split('.');
        for (var i = 0; i < Math.Min(mine.Length, theirs.Length); i++)
        {
            // Identifiers are compared pairwise: '1.0.0-alpha.1' against '1.0.0-alpha.beta' ties
            // on 'alpha', then the numeric '1' sorts before 'beta', giving -1.
            var a = int.TryParse(mine[i], NumberStyles.None, CultureInfo.InvariantCulture, out var an);
            var b = int.TryParse(theirs[i], NumberStyles.None, CultureInfo.InvariantCulture, out var bn);
            // Numeric identifiers sort before alphanumeric ones; otherwise ordinal.
            var cmp = a && b ? an.CompareTo(bn) : a ? -1 : b ? 1 : string.CompareOrdinal(mine[i], theirs[i]);
            if (cmp != 0) return cmp;
        }
        // This is reached only when all shared identifiers tie; 'alpha' against 'alpha.1' compares
        // lengths 1 and 2, so the shorter sorts first.
        return mine.Length.CompareTo(theirs.Length); // a longer prerelease outranks its own prefix
    }

    public static bool operator <(SemVersion a, SemVersion b) => a.CompareTo(b) < 0;
    public static bool operator >(SemVersion a, SemVersion b) => a.CompareTo(b) > 0;
    public static bool operator <=(SemVersion a, SemVersion b) => a.CompareTo(b) <= 0;
    public static bool operator >=(SemVersion a, SemVersion b) => a.CompareTo(b) >= 0;

    /// <summary>
    /// Build metadata is not kept, so '1.2.3+build' prints as '1.2.3'.
    /// </summary>
    public override string ToString()
        => Prerelease is null ? $"{Major}.{Minor}.{Patch}" : $"{Major}.{Minor}.{Patch}-{Prerelease}";
}

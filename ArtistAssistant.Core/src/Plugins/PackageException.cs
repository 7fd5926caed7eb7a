using System;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// Thrown when a ZIP package fails validation before installation can proceed.
/// The <see cref="Problem"/> property carries a stable identifier so the UI layer
/// can map it to localised messages without parsing the exception message string.
/// </summary>
public sealed class PackageException(PackageProblem problem, string detail)
    : Exception(detail)
{
    /// <summary>Stable identifier for the category of failure.</summary>
    public PackageProblem Problem { get; } = problem;

    /// <summary>
    /// For <see cref="PackageProblem.MissingDependency"/>: the offending dependency's
    /// plugin name, so the UI can name it naturally in its message.
    /// </summary>
    public string? DependencyName { get; init; }

    /// <summary>
    /// For <see cref="PackageProblem.MissingDependency"/>: the required version
    /// the offender actually declared.
    /// </summary>
    public string? DependencyVersion { get; init; }
}

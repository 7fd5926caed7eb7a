namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// Names exactly the way a package went wrong — so the message
/// can help the person decide what to do next.
/// </summary>
public enum PackageProblem
{
    /// <summary>The file is not a plugin package.</summary>
    NotAPlugin,

    /// <summary>The package is damaged.</summary>
    Damaged,

    /// <summary>The plugin needs a newer app version.</summary>
    NeedsNewerApp,

    /// <summary>A dependency is missing.</summary>
    MissingDependency,

    /// <summary>The assembly name it presents is already in use by another plugin.</summary>
    AssemblyNameInUse,
}

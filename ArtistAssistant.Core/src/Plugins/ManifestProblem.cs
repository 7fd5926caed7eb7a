using System.Text.Json;
using System.Text.Json.Serialization;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// Names exactly what a manifest gets wrong — so the message
/// can tell the developer what to fix.
/// </summary>
public enum ManifestProblem
{
    /// <summary>The file is not there or cannot be read.</summary>
    Unreadable,

    /// <summary>A field the manifest must have is missing.</summary>
    MissingField,

    /// <summary>The id is not valid.</summary>
    InvalidId,

    /// <summary>The version is not valid.</summary>
    InvalidVersion,

    /// <summary>The sdk version is not valid.</summary>
    InvalidSdkVersion,

    /// <summary>The entry does not name a valid file to start.</summary>
    InvalidEntry,

    /// <summary>A permission the app does not know about.</summary>
    UnknownPermission,

    /// <summary>A dependency is not valid.</summary>
    InvalidDependency,
}

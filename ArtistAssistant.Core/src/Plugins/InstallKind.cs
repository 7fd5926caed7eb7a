namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// How a package about to be installed relates to what is already
/// installed.
/// </summary>
public enum InstallKind
{
    /// <summary>
    /// New is zero, the default. Members are numbered by position, so reordering them changes which
    /// member any saved number maps to.
    /// </summary>
    New,
    Update,
    SameVersion,
    Downgrade,
}

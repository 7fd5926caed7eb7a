/*
 * Possible outcomes of a plugin install flow, from installed to cancelled or failed.
 */
namespace ArtistAssistant.App.Plugins;

public enum InstallFlowResult
{
    Installed = 0,
    UpdatedAfterRestart = 1,
    AlreadyInstalled = 2,
    Blocked = 3,
    Invalid = 4,
    Cancelled = 5,
    Failed = 6,
}

/*
 * Final results of a store install or update, including the causes of failure.
 */
namespace ArtistAssistant.App.Services.Store;

public enum StoreOutcome
{
    Installed = 0,
    Updated = 1,
    UpdatedAfterRestart = 2,
    Cancelled = 3,
    NetworkFailed = 4,
    Damaged = 5,
    NoSpace = 6,
    Failed = 7,
}

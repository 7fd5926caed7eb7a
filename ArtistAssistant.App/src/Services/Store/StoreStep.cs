/*
 * Steps of a store operation, from downloading to installing.
 */
namespace ArtistAssistant.App.Services.Store;

public enum StoreStep
{
    Downloading = 0,
    Checking = 1,
    WaitingForOk = 2,
    Installing = 3,
}

/*
 * What the upgrade is doing right now: nothing, downloading, installing or importing.
 */
namespace ArtistAssistant.App.Services.Upgrade;

public enum UpgradeActivity
{
    None = 0,
    Downloading = 1,
    Installing = 2,
    Importing = 3,
}

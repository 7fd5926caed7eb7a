/*
 * States of the app update flow, from unsupported or idle to ready.
 */
namespace ArtistAssistant.App.Services.Updates;

public enum UpdateState
{
    Unsupported = 0,
    Idle = 1,
    Checking = 2,
    Available = 3,
    Downloading = 4,
    Ready = 5,
    UpToDate = 6,
}

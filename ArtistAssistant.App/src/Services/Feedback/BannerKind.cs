/*
 * Kinds of app-wide banner: safe mode, update ready and restart required.
 */
namespace ArtistAssistant.App.Services.Feedback;

public enum BannerKind
{
    SafeMode = 0,
    UpdateReady = 1,
    RestartRequired = 2,
}

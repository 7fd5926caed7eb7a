/*
 * Plays the app's notification sound behind a single-method interface.
 */
namespace ArtistAssistant.App.Services.Feedback;

public interface ISoundPlayer
{
    void PlayNotification();
}

using Windows.Win32;
using Windows.Win32.Media.Audio;

namespace ArtistAssistant.App.Services.Feedback;

/// <inheritdoc cref="ISoundPlayer" />
public sealed class SoundPlayer : ISoundPlayer
{
    /// <summary>Plays the <c>Notification.Default</c> system sound event asynchronously; plays nothing if the event has no associated sound.</summary>
    public void PlayNotification()
        => PInvoke.PlaySound("Notification.Default", null, SND_FLAGS.SND_ALIAS | SND_FLAGS.SND_ASYNC | SND_FLAGS.SND_NODEFAULT);
}

/*
 * Role of a dialog button: normal, primary or danger.
 */
namespace ArtistAssistant.App.Services.Feedback;

public enum DialogButtonKind
{
    Normal = 0,
    Primary = 1,
    Danger = 2,
}

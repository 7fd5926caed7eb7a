/*
 * Opens a folder by path, or reveals a file inside its folder.
 */
namespace ArtistAssistant.App.Services;

public interface ILauncher
{
    void OpenFolder(string path);
    void ShowInFolder(string file);
}

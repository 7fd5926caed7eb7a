/*
 * Lists the screens of the upgrade flow: welcome, tools, progress, done and resume.
 */
namespace ArtistAssistant.App.Pages;

public enum UpgradeScreen
{
    Welcome = 0,
    Tools = 1,
    Progress = 2,
    Done = 3,
    Resume = 4,
}

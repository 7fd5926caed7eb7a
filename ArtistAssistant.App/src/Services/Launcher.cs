using System.Diagnostics;

namespace ArtistAssistant.App.Services;

/// <summary>Opens folders and files in Explorer.</summary>
public sealed class Launcher : ILauncher
{
    public void OpenFolder(string path)
    {
        Directory.CreateDirectory(path);
        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }

    public void ShowInFolder(string file)
        => Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{file}\"") { UseShellExecute = true });
}

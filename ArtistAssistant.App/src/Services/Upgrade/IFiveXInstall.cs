/*
 * Reports whether the FiveX install is present, running and removable, and uninstalls it
 * asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ArtistAssistant.App.Services.Upgrade;

public interface IFiveXInstall
{
    bool IsInstalled { get; }
    bool IsRunning { get; }
    bool CanRemove { get; }
    Task<bool> UninstallAsync(CancellationToken cancellationToken);
}

using ArtistAssistant.Core;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Services.Upgrade;

/// <summary>
/// Decides which install of the previous generation this launch deals with: the real Inno
/// install when the data folder is the default one, otherwise a stand-in named by the
/// <c>AA_FIVEX_INSTALL</c> environment variable, or none when that is not set.
/// </summary>
public static class FiveXInstallFactory
{
    public const string StandInVariable = "AA_FIVEX_INSTALL";

    public static IFiveXInstall Create(AppPaths paths, ILogger logger)
    {
        // Only the default data folder belongs to the real install.
        var own = string.Equals(
            Path.GetFullPath(paths.Root).TrimEnd('\\'),
            Path.GetFullPath(AppPaths.DefaultRoot).TrimEnd('\\'),
            StringComparison.OrdinalIgnoreCase);

        if (own)
        {
            return new InnoFiveXInstall(logger);
        }

        var standInFolder = Environment.GetEnvironmentVariable(StandInVariable);
        // An empty variable is treated as unset.
        return string.IsNullOrEmpty(standInFolder)
            ? new NoFiveXInstall()
            : new StandInFiveXInstall(standInFolder, logger);
    }
}

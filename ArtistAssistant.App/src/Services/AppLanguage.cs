/*
 * Sets the UI culture for new threads, the current thread and the Windows App SDK language
 * override from one language name, and logs a warning instead of throwing when that fails.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Services;

/// <summary>Puts the chosen interface language in force before any window or string is loaded.</summary>
public static class AppLanguage
{
    public static void Apply(string language, ILogger logger)
    {
        try
        {
            // An unknown name throws here before any setting changes, so the earlier language
            // stays fully in place.
            var culture = CultureInfo.GetCultureInfo(language);
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentUICulture = culture;
            Microsoft.Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = culture.Name;
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Couldn't apply language {Language}; keeping the system's", language);
        }
    }
}

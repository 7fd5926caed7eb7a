using System.Security.Cryptography;
using System.Text;
using Microsoft.Windows.AppLifecycle;
using Windows.Win32;

namespace ArtistAssistant.App.Services;

/// <summary>
/// One AA6 per data root. A <c>.aaplugin</c> double-click must land in the running window, not a second
/// window — and the key is the resolved root, so <c>--data-root</c> test runs keep their own instance.
/// </summary>
public static class SingleInstance
{
    private const string BaseKey = "ArtistAssistant6.Main";

    public static string KeyFor(string? dataRoot)
    {
        // No data root means the shared key, so normal launches all find one another.
        if (dataRoot is null) return BaseKey;
        // Full path, no trailing backslash, lower case: C:\Data\ and c:\data give the same key.
        var digest = SHA256.HashData(Encoding.UTF8.GetBytes(
            Path.GetFullPath(dataRoot).TrimEnd('\\').ToLowerInvariant()));
        // Six digest bytes make twelve hex characters, e.g. ArtistAssistant6.Main.0A1B2C3D4E5F.
        return $"{BaseKey}.{Convert.ToHexString(digest, 0, 6)}";
    }

    /// <summary>
    /// Redirects this activation to the running instance and returns true when one already owns the key.
    /// The redirect runs off the calling thread and is waited on for at most ten seconds.
    /// </summary>
    public static bool RedirectIfRunning(StartupOptions options)
    {
        var main = AppInstance.FindOrRegisterForKey(KeyFor(options.DataRoot));
        // This process now owns the key and carries on as the main instance.
        if (main.IsCurrent) return false;

        // Lets the running instance come to the front.
        PInvoke.AllowSetForegroundWindow(main.ProcessId);
        var args = AppInstance.GetCurrent().GetActivatedEventArgs();
        // Task.Run keeps the await off the calling thread, so a blocking Wait cannot deadlock on
        // its context.
        var redirect = Task.Run(async () => await main.RedirectActivationToAsync(args));
        // A timeout is ignored; true is still returned and this process is expected to exit.
        redirect.Wait(TimeSpan.FromSeconds(10));
        return true;
    }

    /// <summary>
    /// Splits a raw command-line string on whitespace: quoted arguments stay whole and the quotes
    /// themselves are dropped.
    /// </summary>
    public static List<string> SplitCommandLine(string commandLine)
    {
        var args = new List<string>();
        var current = new StringBuilder();
        var inQuotes = false;
        var hasToken = false;
        foreach (var ch in commandLine)
        {
            // A quote marks a token even when nothing follows, so "" yields one empty argument.
            if (ch == '"') { inQuotes = !inQuotes; hasToken = true; continue; }
            if (char.IsWhiteSpace(ch) && !inQuotes)
            {
                // Runs of whitespace are skipped; only a started token is added.
                if (hasToken) args.Add(current.ToString());
                current.Clear();
                hasToken = false;
                continue;
            }
            current.Append(ch);
            hasToken = true;
        }
        // The final token has no trailing whitespace to flush it.
        if (hasToken) args.Add(current.ToString());
        return args;
    }
}

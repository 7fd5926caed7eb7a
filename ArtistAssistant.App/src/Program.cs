namespace ArtistAssistant.App;

public static class Program
{
    /// <summary>Parsed start options; available once Velopack hooks have run.</summary>
    public static Services.StartupOptions Options { get; private set; } = default!;

    /// <summary>Resolved per-user paths — set in <see cref="Main"/> before the app starts.</summary>
    public static Core.AppPaths Paths { get; private set; } = default!;

    /// <summary>Crash-vs-clean marker handle.</summary>
    public static Core.SessionMarker Session { get; private set; } = default!;

    [STAThread]
    private static int Main(string[] args)
    {
        WinRT.ComWrappersSupport.InitializeComWrappers();

        // Velopack lifecycle hooks run before anything visible: on install/update/
        // uninstall they register or unregister shell integration and exit the process.
        Velopack.VelopackApp.Build()
            .OnAfterInstallFastCallback(_ => Services.ShellIntegration.Register())
            .OnAfterUpdateFastCallback(_ => Services.ShellIntegration.Register())
            .OnBeforeUninstallFastCallback(_ => Services.ShellIntegration.Unregister())
            .Run();

        Options = Services.StartupOptions.Parse(args);

        // A restarting instance passes the previous process id so this one starts only after that
        // process has exited or 15 seconds have passed, whichever comes first.
        if (Options.RestartWaitPid is { } waitPid)
        {
            WaitForExit(waitPid);
        }

        // This check runs after the wait, so a process that is just shutting down is not treated
        // as the running instance; when it returns true the options were handed over and this
        // process exits with 0.
        if (Services.SingleInstance.RedirectIfRunning(Options))
        {
            return 0;
        }

        // A DataRoot given in the start options overrides the default per-user root.
        Paths = new Core.AppPaths(Options.DataRoot ?? Core.AppPaths.DefaultRoot);
        Paths.EnsureCreated();

        Session = new Core.SessionMarker(Paths.SessionLock);
        Session.Start();

        Microsoft.UI.Xaml.Application.Start(p =>
        {
            // Mandatory: without this, XAML is off the UI thread on the first await.
            var context = new Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(
                Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            _ = new App();
        });

        // Application.Start blocks until the interface closes, so this records a clean end only
        // after a normal return.
        Session.End();
        return 0;
    }

    /// <summary>Waits for the restart-switchover parent to release its data root.</summary>
    private static void WaitForExit(int pid)
    {
        try
        {
            using var parent = System.Diagnostics.Process.GetProcessById(pid);
            // The timeout bounds the wait; startup continues even if the parent is still running.
            parent.WaitForExit(TimeSpan.FromSeconds(15));
        }
        catch (ArgumentException)
        {
            // Parent already gone.
        }
        catch (InvalidOperationException)
        {
            // Parent already gone.
        }
    }
}

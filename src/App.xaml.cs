using System.Windows;

namespace ProjectsTracker;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Keep the app running while the EULA dialog opens and closes; there is
        // no main window yet.
        ShutdownMode = ShutdownMode.OnExplicitShutdown;

        // The agreement is shown only when no acceptance of the current version is recorded.
        if (!EulaAcceptance.HasAcceptedCurrentVersion())
        {
            bool accepted = new EulaWindow().ShowDialog() == true;
            if (!accepted)
            {
                // This must be called explicitly, because OnExplicitShutdown keeps the process
                // alive with no windows open.
                Shutdown();
                return;
            }
            EulaAcceptance.RecordAcceptance();
        }

        // MainWindow is set before the mode switch, so OnMainWindowClose has a window to watch.
        var main = new MainWindow();
        MainWindow = main;

        // From here on, closing the tracker itself ends the session.
        ShutdownMode = ShutdownMode.OnMainWindowClose;

        main.Show();
    }
}

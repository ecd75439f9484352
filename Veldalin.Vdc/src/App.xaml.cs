using System.Windows;
using Veldalin.Vdc.Helpers;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc
{
    /// <summary>
    /// Sets the log and the error reporting before the main window builds MainViewModel.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            LogHelper.SetLog(new AppLogger());
            Bugsnagger.Start();
            LogHelper.Log.Information("Veldalin VDC Plugins started.");
            base.OnStartup(e);
            new Views.MainWindow().Show();
        }
    }
}

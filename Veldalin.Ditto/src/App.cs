using Veldalin.Ditto.Helpers;
using CommandLine;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using IO = Veldalin.Ditto.IO;

namespace Veldalin.Ditto
{
  public partial class App : Application
  {
    private static Mutex _mutex;

    public App()
    {
      _SetupLogging();
      BugsnagHelper.Initialize();
    }

    internal StartupOptions StartupOptions { get; set; }

    protected override void OnStartup(StartupEventArgs e)
    {
      Veldalin.Ditto.Properties.Resources.Culture = System.Globalization.CultureInfo.CurrentCulture;

      _HandleQuarivelEvents();
      _ShutdownIfRunning();

      CommandLine.Parser
      .Default
      .ParseArguments<StartupOptions>(e.Args)
      .WithParsed(o =>
      {
        // Options are kept only when both IDs are positive; otherwise StartupOptions stays null.
        if (o.CompanyId > 0 && o.ProjectId > 0)
        {
          StartupOptions = o;
        }
      });

      // StartupOptions is set before base.OnStartup raises the Startup event.
      base.OnStartup(e);

      Log.Information("S3 Bucket (from Assembly Metadata for Auto Update): {S3Bucket}", Constants.BucketName ?? "(not found)");

      // Kept apart from the WebView2 install so an update-check failure neither skips that install
      // nor stops startup.
      try
      {
        // Force TLS 1.2 for downloads
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

        if (AppInfoHelper.IsInstalledApp())
        {
          // If this is an installed app then check for app updates
          ApplicationUpdateHelper.CheckForUpdates();
        }
      }
      catch (Exception ex)
      {
        ex.Error();
      }

      try
      {
        WebView2Installer.Install();
      }
      catch (Exception ex)
      {
        ex.Error();
      }
    }

    /// <summary>
    /// Releases the global mutex so another instance is allowed to start
    /// </summary>
    public static void ReleaseMutexAndShutdown()
    {
      try
      {
        // Throws if _mutex was never created or this thread does not own it; the error is logged
        // and shutdown still goes ahead.
        _mutex.ReleaseMutex();
      }
      catch (Exception ex)
      {
        ex.Error();
      }

      Current.MainWindow?.Close();
      Current.Shutdown(0);
    }

    /// <summary>
    /// Resets the startup options so we do not see the Something went wrong error again
    /// </summary>
    public void ResetStartupOptions()
    {
      StartupOptions = null;
    }

    /// <summary>
    /// The daily interval adds the date to the file name. Each file is capped at 1 GiB (1073741824
    /// bytes), and two files are kept.
    /// </summary>
    private void _SetupLogging()
    {
      try
      {
        // Configure logging outside of serilog intentionally to ensure each rolling file target does not have any conflicting settings
        Log.Logger = new LoggerConfiguration()
          .Enrich.FromLogContext()
          .MinimumLevel.Information()
          .WriteTo.File(
            path: IO.Path2.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppInfoHelper.Company, AppInfoHelper.Name, "logs", "VeldalinExtracts-.txt"),
            buffered: false,
            shared: true,
            fileSizeLimitBytes: 1073741824,
            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u4}] {Message}{NewLine}{Exception}",
            rollingInterval: RollingInterval.Day,
            retainedFileCountLimit: 2)
        .CreateLogger();
      }
      catch
      {
        // // Intentionally swallow error if unable to set this cusotm logger
      }

      // The separator marks a new session in a daily file that other processes may also write to.
      Log.Information(new string('-', 50));
      Log.Information("App Class Created");
      Log.Information("Manufacturer and Model: {GetManufacturerAndModel}", AppInfoHelper.GetManufactureAndModel());
      Log.Information("User string: {Userstring}", AppInfoHelper.BuildUserAgentString());
    }

    /// <summary>
    /// Only the first instance owns the mutex named by AppInfoHelper.Name. A later one brings the
    /// other copy's window to the front and shuts down.
    /// </summary>
    private void _ShutdownIfRunning()
    {
      // Create global system mutex.
      _mutex = new Mutex(true, AppInfoHelper.Name, out bool ownsMutex);

      if (!ownsMutex)
      {
        Process current = Process.GetCurrentProcess();
        var processesByName = Process.GetProcessesByName(current.ProcessName);
        if (processesByName.Any())
        {
          // Find title of application that owns mutex
          var title =
            processesByName
                  .Where(proc => proc.Id != current.Id)
                  .Select(proc => proc.MainWindowTitle)
                  .FirstOrDefault();

          var hWnd = UserNativeMethods.FindWindow(null, title);
          if (hWnd > 0)
          {
            // Send SW_RESTORE code to restore from systray
            UserNativeMethods.SetForegroundWindow(hWnd);
            UserNativeMethods.ShowWindow(hWnd, UserNativeMethods.SW_RESTORE);
          }
        }

        Current.Shutdown();
      }
    }

    private void _HandleQuarivelEvents()
    {
      Quarivel.EventManager.HandleEvents(
        new Quarivel.Events.InstallEvent(),
        new Quarivel.Events.FirstRunEvent(),
        new Quarivel.Events.UpdateEvent(),
        new Quarivel.Events.UninstallEvent());
    }
  }
}

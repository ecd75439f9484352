/*
 * Handles the application's self-update. A static constructor builds a VersionManager and an
 * UpdateManager, both rooted at the installer root directory from AppInfoHelper, with the release
 * feed on the S3 host from Constants. CheckForUpdates logs the running and .NET Framework
 * versions, then checks for a staged local update and a newer remote release, and shows a modal
 * UpdateWindow if either exists. UpdateVersionAsync starts the update, polls until a local update
 * appears, then launches the latest executable and shuts this process down. Failures are sent to
 * BugsnagHelper rather than thrown.
 */
namespace Veldalin.Ditto.Helpers
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;

    using Quarivel;
    using Quarivel.Updates;

    using Veldalin.Ditto.IO;
    using Veldalin.Ditto.ViewModels;
    using Veldalin.Ditto.Views;

    using Serilog;

    internal static class ApplicationUpdateHelper
    {
        private static readonly UpdateManager _updater;
        /// <summary>
        /// Compared against the value from TryGetInstalledDotNetFrameworkVersion. A lower installed
        /// value is reported as an error but does not stop the update check.
        /// </summary>
        private static readonly int RequiredVersion;
        private static readonly VersionManager VersionManager;
        private static UpdateWindow _updateWindow;

        static ApplicationUpdateHelper()
        {
            RequiredVersion = 461308;
            VersionManager = new VersionManager(AppInfoHelper.InstallationRootDirPath());
            _updater = new UpdateManager("https://" + Constants.AmazonS3Host + "/RELEASES", AppInfoHelper.NameWithoutSpaces, AppInfoHelper.InstallationRootDirPath(), AppInfoHelper.Company, AppInfoHelper.Name, string.Empty);
        }

        /// <summary>
        /// Executable inside the directory that VersionManager reports as latest;
        /// _RestartApplication starts this file.
        /// </summary>
        public static string LatestVeldalinExtractsExeFilePath => Path2.Combine(VersionManager.GetLatestAppDirPath(), "Veldalin.Ditto.exe");

        public static void CheckForUpdates()
        {
            try
            {
                Log.Information("Current Version: {CurrentVersion}", AppInfoHelper.GetApplicationVersion());
                int version;
                if (_updater.TryGetInstalledDotNetFrameworkVersion(out version))
                {
                    Log.Information(".Net FrameworkVersion: {FrameworkVersion}", version);
                    if (version < RequiredVersion)
                    {
                        BugsnagHelper.Error(new InvalidDataException($"Installed .Net version: {version}"));
                    }
                }
                else
                {
                    BugsnagHelper.Error(new InvalidDataException("Unable to determine installed .NET Framework version"));
                }

                // lua means an update is already present locally; nua means a newer release was
                // found through the feed. Either one on its own is enough to open the window.
                var lua = IsLocalUpdateAvailable();
                ReleaseInfo nextVersion;
                var nua = _updater.TryGetNextReleaseVersion(out nextVersion);
                Log.Information("LUA: {lua}, NUA: {nva}", lua, nua);

                if (nua && nextVersion != null)
                {
                    Log.Information("Newer Version: {version} {framework}", nextVersion.Version, nextVersion.RequiredDotNetFramework);
                }

                if (!nua && !lua)
                    return;

                _updateWindow = new UpdateWindow(new UpdateWindowVm());
                _updateWindow.Closed += (sndr, evt) => _updateWindow = null; // To avoid open second window, due to both (staging/production) process running
                // ShowDialog blocks until the window closes, so CheckForUpdates returns only after
                // the user is done with it.
                _updateWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex);
            }
        }

        public static async Task UpdateVersionAsync()
        {
            Log.Information("Calling Update");

            try
            {
                _updater.Update();

                var startTime = DateTime.Now;
                // The deadline is checked before each 10-second wait. With checks at about 0, 10,
                // ..., 150 seconds, the throw comes on the check at about 160 seconds. A poll that
                // finds the update ends the loop early.
                do
                {
                    // The call to Update class should return instantly. But we seem to have to manually
                    // wait for the new version to be updated in the LatestVersionDir folder',
                    if (DateTime.Now.Subtract(startTime) > TimeSpan.FromSeconds(150))
                    {
                        throw new InvalidOperationException("Update failed to complete on time");
                    }
                    // Wait for ten seconds before checking the folder contents again
                    await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(true);
                }
                while (IsLocalUpdateAvailable() == false);

                // give it extra time for all things to settle down
                await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(true);

                // ConfigureAwait(true) on the waits resumes on the captured context, so the
                // restart and shutdown run on the context UpdateVersionAsync was called from.
                _RestartApplication();
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex);
            }
        }

        /// <summary>
        /// Any exception from the updater is reported and treated as no update. Inside
        /// UpdateVersionAsync that means polling continues until the deadline.
        /// </summary>
        public static bool IsLocalUpdateAvailable()
        {
            try
            {
                return _updater.IsLocalUpdateAvailable();
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex);
            }
            return false;
        }

        private static void _RestartApplication()
        {
            var processWithInterface = Process.Start(LatestVeldalinExtractsExeFilePath);
            if (processWithInterface != null)
                Log.Information("Successfully launched new version of the app");
            // Shutdown happens whether or not Process.Start returned a process; the null check
            // only decides whether the success line is logged.
            App.ReleaseMutexAndShutdown();
        }
    }
}

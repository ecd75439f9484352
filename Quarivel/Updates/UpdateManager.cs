using System;
using System.IO;
using CommandLine;
using Microsoft.Win32;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Models;
using Quarivel.Shared.Updates.Operators;

namespace Quarivel.Updates
{
    /// <summary>
    /// The app's side of updates: checks the release manifest as the updater does, and starts the installed updater
    /// (through the Quarivel service for machine installs, which the user may not write to).
    /// </summary>
    public class UpdateManager
    {
        private readonly UpdateAppOptions _options;
        private readonly string _bootstrapExeUrl;

        public UpdateManager(string releaseManifestUrl, string appName, string installDirectoryPath, string company, string product, string bootstrapExeUrl)
        {
            _options = new UpdateAppOptions
            {
                ReleaseManifestUrl = releaseManifestUrl,
                AppName = appName,
                InstallDirectoryPath = installDirectoryPath,
                Company = company,
                Product = product
            };
            _bootstrapExeUrl = bootstrapExeUrl;
        }

        /// <summary>
        /// The release number of the installed .NET Framework 4.x (e.g. 528040 for 4.8).
        /// </summary>
        public bool TryGetInstalledDotNetFrameworkVersion(out int version)
        {
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                var release = key?.GetValue("Release");
                version = release is int ? (int)release : 0;
                return release is int;
            }
        }

        /// <summary>
        /// True, with the manifest's latest release, when it is newer than every installed app directory.
        /// </summary>
        public bool TryGetNextReleaseVersion(out ReleaseInfo releaseInfo)
        {
            var state = new CheckForUpdatesOperator(_options).Operate();
            try
            {
                releaseInfo = state.UpdatesAvailable ? new ReleaseInfo(Releases.FromJsonFile(state.ReleaseManifestTempFilePath).Latest) : null;
                return releaseInfo != null;
            }
            finally
            {
                if (Directory.Exists(state.TempDirectoryPath()))
                {
                    Directory.Delete(state.TempDirectoryPath(), true);
                }
            }
        }

        /// <summary>
        /// True when an app directory newer than the one this app runs from is installed.
        /// </summary>
        public bool IsLocalUpdateAvailable() => IsLocalUpdateAvailable(AppDomain.CurrentDomain.BaseDirectory);

        internal bool IsLocalUpdateAvailable(string runningAppDirPath) =>
            VersionHelper.IsAppDir(runningAppDirPath) &&
            VersionHelper.FromAppDir(new VersionManager(_options.InstallDirectoryPath).GetLatestAppDirPath()) > VersionHelper.FromAppDir(runningAppDirPath);

        /// <summary>
        /// Starts the updater and returns at once; the new app directory appears when it is done.
        /// </summary>
        public void Update()
        {
            if (InstallType.FromRootDir(_options.InstallDirectoryPath) == InstallType.Machine)
            {
                using (var client = new ServiceClient(ServiceHelper.GetSanitizedName(_options.Product), _options.ReleaseManifestUrl, _options.AppName, _options.InstallDirectoryPath, _options.Company, _options.Product, _bootstrapExeUrl))
                {
                    client.RunUpdater();
                }
                return;
            }

            var updaterFilePath = Path.Combine(_options.InstallDirectoryPath, _options.Product + Constants.UpdaterExe);
            ProcessHelper.StartWithNoWindow(updaterFilePath, Parser.Default.FormatCommandLine(_options))?.Dispose();
        }
    }
}

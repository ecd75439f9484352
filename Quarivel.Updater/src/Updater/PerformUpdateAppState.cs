/*
 * Holds the inputs and derived paths for one app update. The constructor copies identity, paths
 * and the transaction id from the finished update check, then parses the release manifest from its
 * temp file, so that file must already exist. Every path tied to the package or app folder is
 * computed on each read from Releases.Latest. The install type, found from the install directory,
 * decides IsMachineInstall and which registry layout and helper are used.
 */
using System;
using System.IO;
using Quarivel.Shared;
using Quarivel.Shared.Contexts;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Layouts;
using Quarivel.Shared.Models;
using Quarivel.Shared.Updates.States;
using Quarivel.Shared.Updates;
using Quarivel.Shared.PathProviders;

namespace Quarivel.Updater
{
    public class PerformUpdateAppState : State
    {
        readonly IInstallType _installType;

        public PerformUpdateAppState(
            CheckForUpdatesState checkForUpdatesState)
        {
            InstallDirectoryPath = checkForUpdatesState.InstallDirectoryPath;
            ReleaseManifestUrl = checkForUpdatesState.ReleaseManifestUrl;
            Company = checkForUpdatesState.Company;
            Product = checkForUpdatesState.Product;
            AppName = checkForUpdatesState.AppName;
            _installType = InstallType.FromRootDir(InstallDirectoryPath);
            UpdateTransactionId = checkForUpdatesState.UpdateTransactionId;
            TempDirectoryPath = checkForUpdatesState.TempDirectoryPath();
            ReleaseManifestTempFilePath = checkForUpdatesState.ReleaseManifestTempFilePath;
            // Parsed once here; later reads of Releases use this object, not the file.
            Releases = Releases.FromJsonFile(ReleaseManifestTempFilePath);
        }

        public Guid UpdateTransactionId { get; }

        public string InstallDirectoryPath { get; }

        public string ReleaseManifestUrl { get; }

        public string Company { get; }

        public string Product { get; }

        public string AppName { get; }

        public string TempDirectoryPath { get; }

        public string ReleaseManifestTempFilePath { get; }

        /// <summary>
        /// Example: a nupkg source ending in App-2.0.0.nupkg yields App-2.0.0.nupkg directly under
        /// TempDirectoryPath here, and the same file name under the packages folder in
        /// NupkgFilePath.
        /// </summary>
        public string NupkgTempFilePath =>
            Path.Combine(TempDirectoryPath, Path.GetFileName(NupkgUrl));

        public Releases Releases { get; }

        public string NupkgUrl => Releases.Latest.NupkgFileSourceLocation;

        public string PackagesDirectoryPath =>
            Path.Combine(InstallDirectoryPath, Constants.Packages);

        public string NupkgFilePath =>
            Path.Combine(PackagesDirectoryPath, Path.GetFileName(NupkgUrl));

        public string LatestIconFilePath =>
            Path.Combine(InstallDirectoryPath, Releases.Latest.AppDirName, Constants.Icon);

        /// <summary>
        /// This points inside the folder that ExtractQuarivelFilesToTempDirectory fills, so it exists
        /// only after that step.
        /// </summary>
        public string TemporaryUpdateExeFilePath =>
            Path.Combine(TempDirectoryPath, Constants.QuarivelDirName, Product + Constants.UpdaterExe);

        public bool IsMachineInstall => _installType == InstallType.Machine;

        public string UninstallRegistryPath =>
            _RegistryLayout.GetUninstallRegistryPath(Company, Product);

        IRegistryLayout _RegistryLayout => _installType.RegistryLayout;

        public IRegistryHelper RegistryHelper => _installType.RegistryHelper;

        /// <summary>
        /// These are the same two locations that Program.LogInfo.LogFilePaths returns for this
        /// install, company and product, so the operator's logger and the top level error logging
        /// write to the same files.
        /// </summary>
        public string LocalLogFilePath =>
            Path.Combine(InstallDirectoryPath, Constants.LogDirName, Constants.SystemLogFileName);

        public string SystemLogFilePath =>
            Path.Combine(Path.GetTempPath(), Constants.QuarivelDirName, Company, Product, Constants.SystemLogFileName);
    }
}

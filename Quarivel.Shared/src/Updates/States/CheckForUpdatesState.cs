using System;
using System.IO;
using Quarivel.Shared.Contexts;
using Quarivel.Shared.PathProviders;

namespace Quarivel.Shared.Updates.States
{
    /// <summary>
    /// The update check of one updater run: its options, a new temp folder named by the transaction id, the
    /// manifest downloaded into it, and whether the manifest's latest release is newer than the installed app dirs.
    /// </summary>
    public class CheckForUpdatesState : State
    {
        public CheckForUpdatesState(UpdateAppOptions options)
        {
            InstallDirectoryPath = options.InstallDirectoryPath;
            ReleaseManifestUrl = options.ReleaseManifestUrl;
            Company = options.Company;
            Product = options.Product;
            AppName = options.AppName;
            UpdateTransactionId = Guid.NewGuid();
        }

        public string InstallDirectoryPath { get; }

        public string ReleaseManifestUrl { get; }

        public string Company { get; }

        public string Product { get; }

        public string AppName { get; }

        public Guid UpdateTransactionId { get; }

        public bool UpdatesAvailable { get; set; }

        public string ReleaseManifestTempFilePath => Path.Combine(TempDirectoryPath(), Constants.Releases);

        public string TempDirectoryPath() => Path.Combine(SystemPathProvider.GetSystemTempDirPath(Company, Product), UpdateTransactionId.ToString("N"));

        public string LocalLogFilePath => Path.Combine(InstallDirectoryPath, Constants.LogDirName, Constants.SystemLogFileName);

        public string SystemLogFilePath => SystemPathProvider.GetSystemLogFilePath(Company, Product);
    }
}

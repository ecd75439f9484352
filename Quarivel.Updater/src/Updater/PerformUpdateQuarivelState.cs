/*
 * Holds the inputs and derived paths for updating the Quarivel helper executables in place. Staged
 * files are read from the Quarivel folder under TempDirectoryPath. Installed files sit directly in
 * InstallDirectoryPath, each named as the product followed by a constant suffix. The install type,
 * found once from the install directory, gates the service step through IsMachineInstall.
 * ServiceName is the product passed through ServiceHelper.GetSanitizedName for the service
 * controller.
 */
using System.IO;
using Quarivel.Shared;
using Quarivel.Shared.Contexts;
using Quarivel.Shared.Helpers;

namespace Quarivel.Updater
{
    public class PerformUpdateQuarivelState : State
    {
        readonly IInstallType _installType;

        public PerformUpdateQuarivelState(UpdateQuarivelOptions updateQuarivelOptions)
        {
            InstallDirectoryPath = updateQuarivelOptions.InstallDirectoryPath;
            Company = updateQuarivelOptions.Company;
            Product = updateQuarivelOptions.Product;
            TempDirectoryPath = updateQuarivelOptions.TempDirectoryPath;
            _installType = InstallType.FromRootDir(InstallDirectoryPath);
        }

        public string InstallDirectoryPath { get; }

        public string Company { get; }

        public string Product { get; }

        public string TempDirectoryPath { get; }

        public string TempQuarivelDirectoryPath =>
            Path.Combine(TempDirectoryPath, Constants.QuarivelDirName);

        public string InstalledQuarivelUpdaterFilePath =>
            Path.Combine(InstallDirectoryPath, Product + Constants.UpdaterExe);

        public string InstalledQuarivelServiceFilePath =>
            Path.Combine(InstallDirectoryPath, Product + Constants.ServiceExe);

        public string ServiceName => ServiceHelper.GetSanitizedName(Product);

        public bool IsMachineInstall => _installType == InstallType.Machine;

        public string LocalLogFilePath =>
            Path.Combine(InstallDirectoryPath, Constants.LogDirName, Constants.SystemLogFileName);

        public string SystemLogFilePath =>
            Path.Combine(Path.GetTempPath(), Constants.QuarivelDirName, Company, Product, Constants.SystemLogFileName);
    }
}

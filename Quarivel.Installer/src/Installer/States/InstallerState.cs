/*
 * Shared state for local and machine installs. Each getter turns the company and product from the
 * temporary config into a path through the injected layout, so the same operations serve both
 * layouts. Nothing is cached: each call reads the config JSON again, so the file must stay
 * present, which InitializeOperation checks first.
 */
using Quarivel.Installer.Layouts;
using Quarivel.Shared;
using Quarivel.Shared.Contexts;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Models;
using System.Collections.Generic;

namespace Quarivel.Installer.States
{
    public abstract class InstallerState : State
    {
        /// <summary>
        /// Set once by the constructor; this layout decides the local versus machine locations.
        /// </summary>
        protected IInstallerLayout Layout;

        protected InstallerState(IInstallerLayout installerLayout)
        {
            Layout = installerLayout;
        }

        public string GetInstallDirPath()
        {
            // Reads the config twice, once for the company and once for the product.
            return Layout.GetInstallDirPath(GetCompany(), GetProduct());
        }

        public string GetInstallPkgDirPath()
        {
            return Layout.GetInstallPkgDirPath(GetCompany(), GetProduct());
        }

        public IDictionary<string, string> GetMappedPkgFilePaths()
        {
            return Layout.GetMappedPkgFilePaths(GetCompany(), GetProduct());
        }

        public IDictionary<string, string> GetMappedExeFilePaths()
        {
            return Layout.GetMappedExeFilePaths(GetCompany(), GetProduct());
        }

        public string GetTempConfigFilePath()
        {
            // This getter, along with GetNupkgFilePath and GetVersion, takes no company or product
            // and does not read the config.
            return Layout.GetTempConfigFilePath();
        }

        private Config _Config
        {
            get
            {
                // Returns a fresh Config on every access, parsed from the file as it is at that
                // moment.
                return Config.FromJsonFile(GetTempConfigFilePath());
            }
        }

        public string GetCompany()
        {
            return _Config.Company;
        }

        public string GetProduct()
        {
            return _Config.Product;
        }

        public string GetAppName()
        {
            return _Config.AppName;
        }

        public IRegistryHelper RegistryHelper
        {
            get { return Layout.RegistryHelper; }
        }

        public string GetUninstallRegistryPath()
        {
            // Here a single read serves both values.
            var config = _Config;
            return Layout.GetUninstallRegistryPath(config.Company, config.Product);
        }

        public IEnumerable<string> GetShortcutDirPaths()
        {
            return Layout.GetShortcutDirPaths();
        }

        public string GetLatestIconFilePath()
        {
            return Layout.GetLatestIconFilePath(GetCompany(), GetProduct());
        }

        public string GetAppVersionFolderPath()
        {
            return Layout.GetAppVersionFolderPath(GetCompany(), GetProduct());
        }

        public string GetNupkgFilePath()
        {
            return Layout.GetNupkgFilePath();
        }

        public string GetVersion()
        {
            return Layout.GetVersion();
        }
    }
}

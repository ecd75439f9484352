/*
 * State for the detection step. Company, Product and AppName each read the config file again
 * through the layout on every access. InstalledDirPath starts null and is set by
 * CheckInstallationOperation.
 */
using Quarivel.Installer.Layouts;
using Quarivel.Shared.Contexts;
using Quarivel.Shared.Models;
using System.Collections.Generic;

namespace Quarivel.Installer.States
{
    public class CheckInstallationState : State
    {
        public CheckInstallationState(ICheckInstallationLayout layout)
        {
            _layout = layout;
        }

        private Config _Config
        {
            get
            {
                return Config.FromJsonFile(_layout.GetConfigFilePath());
            }
        }

        public IEnumerable<string> LogFilePaths
        {
            get
            {
                // Contains only the system log; the detection step writes no local log.
                return new string[]
                {
                    _layout.GetSystemLogFilePath(Company, Product)
                };
            }
        }

        public string Company
        {
            get
            {
                return _Config.Company;
            }
        }

        public string Product
        {
            get
            {
                return _Config.Product;
            }
        }

        public string AppName
        {
            get
            {
                return _Config.AppName;
            }
        }

        public bool Installed
        {
            get;
            set;
        }

        public string InstalledDirPath
        {
            get;
            set;
        }

        /// <summary>
        /// Order matters: local comes before machine, and the operation takes the first qualifying
        /// directory, so a local install wins.
        /// </summary>
        public IEnumerable<string> GetPotentialInstallPaths()
        {
            return new string[]
            {
                _layout.GetLocalInstallDirPath(Company, Product),
                _layout.GetMachineInstallDirPath(Company, Product)
            };
        }

        /// <summary>
        /// Set once in the constructor; every path comes from it.
        /// </summary>
        private ICheckInstallationLayout _layout;
    }
}

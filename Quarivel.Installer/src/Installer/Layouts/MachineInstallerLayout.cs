/*
 * Per-machine layout rooted at the 32-bit Program Files folder with the machine install type; it
 * also stages the service executable alongside the base ones.
 */
using System.Collections.Generic;
using System.Linq;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Layouts;
using Path = System.IO.Path;

namespace Quarivel.Installer.Layouts
{
    public class MachineInstallerLayout : InstallerLayout
    {
        public override IInstallType InstallType => Shared.Helpers.InstallType.Machine;

        public override string GetInstallDirPath(string company, string product) => Path.Combine(Constants.ProgramFilesDir, company, product);

        public override string GetInstallPkgDirPath(string company, string product) => Path.Combine(GetInstallDirPath(company, product), Constants.Packages);
        
        /// <summary>
        /// Appended to the uninstaller and updater, giving three mapped executables.
        /// </summary>
        protected override IEnumerable<string> ExeFileNames => BaseExeFileNames.Concat(new[] { Constants.ServiceExe });
    }
}

/*
 * Machine-install state that adds the path of the service executable inside the install directory.
 */
using Quarivel.Installer.Layouts;
using Quarivel.Shared;
using System.IO;

namespace Quarivel.Installer.States
{
    public class MachineInstallerState : InstallerState
    {
        public MachineInstallerState(IInstallerLayout installerLayout) : base(installerLayout)
        {
        }

        public string GetInstalledServiceFilePath()
        {
            // Example: product "P" and install dir D give Path.Combine(D, "P" +
            // Constants.ServiceExe).
            var serviceExe = GetProduct() + Constants.ServiceExe;
            return Path.Combine(GetInstallDirPath(), serviceExe);
        }
    }
}

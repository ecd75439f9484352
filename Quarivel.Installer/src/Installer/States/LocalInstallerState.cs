/*
 * Installer state for local installs; adds nothing to InstallerState.
 */
using Quarivel.Installer.Layouts;

namespace Quarivel.Installer.States
{
    public class LocalInstallerState : InstallerState
    {
        public LocalInstallerState(IInstallerLayout installerLayout) : base(installerLayout)
        {
        }
    }
}

/*
 * Registers the product's Windows service by running its executable with the "install" argument
 * and no window. The validator requires that executable in the install directory, so this step
 * must run after the files are copied.
 */
using Quarivel.Installer.States;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;
using System.Collections.Generic;

namespace Quarivel.Installer.Operations
{
    public class InstallServiceOperation : Operation<MachineInstallerState>
    {
        protected override IEnumerable<IStateValidator<MachineInstallerState>> Validators
        {
            get { return _validators; }
        }

        public override MachineInstallerState Consume(MachineInstallerState state)
        {
            var action = "install";
            // WaitForExit blocks until the executable finishes, so the StartServiceOperation that
            // follows sees a completed install.
            ProcessHelper.StartWithNoWindow(state.GetInstalledServiceFilePath(), action).WaitForExit();
            return state;
        }

        public override string GetMessage(MachineInstallerState state)
        {
            return string.Format("Installing service: {0}", state.GetInstalledServiceFilePath());
        }

        private static readonly IStateValidator<MachineInstallerState>[] _validators = new IStateValidator<MachineInstallerState>[]
        {
            new FilesExistStateValidator<MachineInstallerState>(st => st.GetInstalledServiceFilePath())
        };
    }
}

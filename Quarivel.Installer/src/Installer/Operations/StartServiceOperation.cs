/*
 * For machine installs only: runs the installed service executable with the start argument and no
 * window, and blocks until that process exits; the validator checks that the file is present.
 */
using System.Collections.Generic;
using Quarivel.Installer.States;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;

namespace Quarivel.Installer.Operations
{
    public class StartServiceOperation : Operation<MachineInstallerState>
    {
        private static readonly IStateValidator<MachineInstallerState>[] _validators = new IStateValidator<MachineInstallerState>[] { new FilesExistStateValidator<MachineInstallerState>(st => st.GetInstalledServiceFilePath()) };

        protected override IEnumerable<IStateValidator<MachineInstallerState>> Validators { get { return _validators; } }

        public override MachineInstallerState Consume(MachineInstallerState state)
        {
            // WaitForExit makes Consume return only after the start command's process has ended.
            ProcessHelper.StartWithNoWindow(state.GetInstalledServiceFilePath(), "start").WaitForExit();
            return state;
        }

        public override string GetMessage(MachineInstallerState state)
        {
            return $"Starting service: {state.GetInstalledServiceFilePath()}";
        }
    }
}

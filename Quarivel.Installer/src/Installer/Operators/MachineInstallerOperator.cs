/*
 * Drives the install for an elevated process using MachineInstallerLayout paths. It mirrors the
 * local operator's steps and its logging, with a logger built from the temp config's company and
 * product that writes local and system logs. It adds installing and starting the service before
 * the aware alert and the launch.
 */
using Quarivel.Installer.Layouts;
using Quarivel.Installer.Operations;
using Quarivel.Installer.States;
using Quarivel.Shared.Info;
using Quarivel.Shared.Models;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Operators;
using System.Collections.Generic;

namespace Quarivel.Installer.Operators
{
    public class MachineInstallerOperator : Operator<MachineInstallerState, Operation<MachineInstallerState>>
    {
        public MachineInstallerOperator()
        {
            // Field initializers, including _layout above, run before this body, so the layout is
            // ready here.
            var config = _GetConfig(_layout.GetTempConfigFilePath());
            var company = config.Company;
            var product = config.Product;
            // Every handler logs through All, which writes to both files.
            _fileLogger = new FileLogger(_layout.GetLocalLogFilePath(company, product), _layout.GetSystemLogFilePath(company, product));
        }

        private IInstallerLayout _layout = new MachineInstallerLayout();

        protected override IEnumerable<Operation<MachineInstallerState>> Operations
        {
            get
            {
                return _operations;
            }
        }

        protected override FileLogger FileLogger
        {
            get
            {
                return _fileLogger;
            }
        }

        protected override MachineInstallerState _CreateInitialState()
        {
            // Each call builds a new state over the same layout.
            return new MachineInstallerState(_layout);
        }

        protected override void _HandleInfo(OperationInfo info)
        {
            FileLogger.All(info);
        }

        protected override void _HandleValidationFailure(ValidationFailureOperationInfo info)
        {
            FileLogger.All(info);
        }

        protected override void _HandleException(ExceptionOperationInfo info)
        {
            FileLogger.All(info);
        }

        protected static Config _GetConfig(string filePath)
        {
            return Config.FromJsonFile(filePath);
        }

        private FileLogger _fileLogger;

        /// <summary>
        /// An instance array, so each operator gets fresh operation objects. The service steps come
        /// after the exe copy because InstallServiceOperation validates that the service executable
        /// is already in the install directory. Install comes before start because the install call
        /// waits for its process to exit.
        /// </summary>
        private readonly Operation<MachineInstallerState>[] _operations = new Operation<MachineInstallerState>[]
        {
            new InitializeOperation<MachineInstallerState>(),
            new CreateDirectoriesOperation<MachineInstallerState>(),
            new CopyPackageFilesOperation<MachineInstallerState>(),
            new Operations.ExtractNupkgOperation<MachineInstallerState>(),
            new CopyExeFilesOperation<MachineInstallerState>(),
            new CopyConfigFileOperation<MachineInstallerState>(),
            new AddUninstallRegistryOperation<MachineInstallerState>(),
            new InstallServiceOperation(),
            new StartServiceOperation(),
            new Operations.QuarivelAwareOperation<MachineInstallerState>(),
            new LaunchApplicationOperation<MachineInstallerState>()
        };
    }
}

/*
 * Drives the install when the process is not elevated. The constructor reads company and product
 * from the temp config to open a logger that writes both a local and a system log, and each
 * handler logs to both. _CreateInitialState wraps LocalInstallerLayout in a LocalInstallerState,
 * and the operations array lists the steps from validation through launch.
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
    public class LocalInstallerOperator : Operator<LocalInstallerState, Operation<LocalInstallerState>>
    {
        public LocalInstallerOperator()
        {
            var config = _GetConfig(_layout.GetTempConfigFilePath());
            var company = config.Company;
            var product = config.Product;
            // FileLogger is a get-only auto property, so this constructor is the only place that
            // can set it.
            FileLogger = new FileLogger(_layout.GetLocalLogFilePath(company, product), _layout.GetSystemLogFilePath(company, product));
        }

        protected override IEnumerable<Operation<LocalInstallerState>> Operations
        {
            get
            {
                return _operations;
            }
        }

        protected override FileLogger FileLogger
        {
            get;
        }

        protected override LocalInstallerState _CreateInitialState()
        {
            return new LocalInstallerState(_layout);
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

        /// <summary>
        /// Initialized before the constructor body runs, which reads the temp config path from it.
        /// </summary>
        private readonly IInstallerLayout _layout = new LocalInstallerLayout();

        /// <summary>
        /// The order carries dependencies: initialization validates the temp config first,
        /// directories exist before any copy, extraction follows the package-file copy, and the
        /// application is launched last.
        /// </summary>
        private readonly Operation<LocalInstallerState>[] _operations = new Operation<LocalInstallerState>[]
        {
            new InitializeOperation<LocalInstallerState>(),
            new CreateDirectoriesOperation<LocalInstallerState>(),
            new CopyPackageFilesOperation<LocalInstallerState>(),
            new Operations.ExtractNupkgOperation<LocalInstallerState>(),
            new CopyExeFilesOperation<LocalInstallerState>(),
            new CopyConfigFileOperation<LocalInstallerState>(),
            new AddUninstallRegistryOperation<LocalInstallerState>(),
            new Operations.QuarivelAwareOperation<LocalInstallerState>(),
            new LaunchApplicationOperation<LocalInstallerState>()
        };
    }
}

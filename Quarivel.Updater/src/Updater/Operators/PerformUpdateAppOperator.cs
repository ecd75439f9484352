using System.Collections.Generic;
using System.Linq;
using Quarivel.Shared.Info;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Operators;
using Quarivel.Shared.Updates.States;
using Quarivel.Updater.Operations;

namespace Quarivel.Updater.Operators
{
    /// <summary>
    /// A fixed pipeline where each step depends on files written by the steps before it.
    /// </summary>
    class PerformUpdateAppOperator : Operator<PerformUpdateAppState, Operation<PerformUpdateAppState>>
    {
        protected override FileLogger FileLogger { get; }

        /// <summary>
        /// Order matters. The package is downloaded and verified before anything is extracted. It
        /// is extracted to the app folder before it is copied into packages. Pruning comes after
        /// the registry points at the new version. StartUpdateQuarivel runs last because it needs the
        /// extracted helper files.
        /// </summary>
        static readonly Operation<PerformUpdateAppState>[] _operations = new Operation<PerformUpdateAppState>[]
        {
            new FetchNupkgOperation(),
            new VerifyNupkgChecksumOperation(),
            new ExtractNupkgOperation(),
            new CopyNupkgToInstallDirOperation(),
            new ExtractQuarivelFilesToTempDirectoryOperation(),
            new UpdateUninstallRegistryOperation(),
            new PruneAppDirsOperation(),
            new PruneNupkgsOperation(),
            new NotifyQuarivelAwarePostUpdateOperation(),
            new StartUpdateQuarivelOperation()
        };

        readonly PerformUpdateAppState _performUpdateAppState;

        public PerformUpdateAppOperator(
            CheckForUpdatesState checkForUpdateState)
        {
            _performUpdateAppState = new PerformUpdateAppState(checkForUpdateState);

            FileLogger = new FileLogger(
                _performUpdateAppState.LocalLogFilePath,
                _performUpdateAppState.SystemLogFilePath);
        }

        protected override PerformUpdateAppState _CreateInitialState() => _performUpdateAppState;

        protected override IEnumerable<Operation<PerformUpdateAppState>> Operations => _operations;

        protected override void _HandleException(Shared.Info.ExceptionOperationInfo info) => FileLogger.All(info);

        protected override void _HandleInfo(Shared.Info.OperationInfo info) => FileLogger.All(info);

        protected override void _HandleValidationFailure(Shared.Info.ValidationFailureOperationInfo info) => FileLogger.All(info);
    }
}

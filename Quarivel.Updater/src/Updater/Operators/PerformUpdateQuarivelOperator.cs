/*
 * Runs the self update of the Quarivel helper files over one shared state built from the command
 * line options. The steps run in array order: the uninstaller and updater executables first, then
 * the service executable, then StartCleanOperation. Every exception, info and validation failure
 * report is written by the FileLogger to both the install's log file and the per-company,
 * per-product file under the OS temp folder.
 */
namespace Quarivel.Updater.Operators
{
    using System.Collections.Generic;
    using Shared;
    using Shared.Info;
    using Shared.Operations;
    using Shared.Operators;
    using Quarivel.Updater.Operations;

    public class PerformUpdateQuarivelOperator : Operator<PerformUpdateQuarivelState, Operation<PerformUpdateQuarivelState>>
    {
        protected override FileLogger FileLogger { get; }

        static readonly Operation<PerformUpdateQuarivelState>[] _operations = new Operation<PerformUpdateQuarivelState>[]
        {
            new CompareAndUpdateUninstallerAndUpdaterOperation(),
            new CompareAndUpdateServiceOperation(),
            new StartCleanOperation(),
        };

        readonly PerformUpdateQuarivelState _performUpdateQuarivelState;

        public PerformUpdateQuarivelOperator(UpdateQuarivelOptions options)
        {
            _performUpdateQuarivelState = new PerformUpdateQuarivelState(options);

            FileLogger = new FileLogger(
                _performUpdateQuarivelState.LocalLogFilePath,
                _performUpdateQuarivelState.SystemLogFilePath);
        }

        /// <summary>
        /// Hands back the instance built in the constructor instead of creating a new state.
        /// </summary>
        protected override PerformUpdateQuarivelState _CreateInitialState() => _performUpdateQuarivelState;

        protected override IEnumerable<Operation<PerformUpdateQuarivelState>> Operations => _operations;

        protected override void _HandleException(Shared.Info.ExceptionOperationInfo info) => FileLogger.All(info);

        protected override void _HandleInfo(Shared.Info.OperationInfo info) => FileLogger.All(info);

        protected override void _HandleValidationFailure(Shared.Info.ValidationFailureOperationInfo info) => FileLogger.All(info);
    }
}

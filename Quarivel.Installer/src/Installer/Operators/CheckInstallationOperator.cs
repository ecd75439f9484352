/*
 * Runs the single detection step before any install and logs to the system log only. The
 * constructor reads company and product from the config file to build the logger.
 * _CreateInitialState wraps the same layout in a CheckInstallationState, and Program reads
 * InstalledDirPath from that state.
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
    public class CheckInstallationOperator : Operator<CheckInstallationState, Operation<CheckInstallationState>>
    {
        public CheckInstallationOperator()
        {
            // _layout is set by a field initializer, so it is already assigned before this
            // constructor body runs.
            var config = _GetConfig(_layout.GetConfigFilePath());
            // The local log path is empty and only the system log path is given; every handler
            // below writes through System only.
            _logger = new FileLogger(string.Empty, _layout.GetSystemLogFilePath(config.Company, config.Product));
        }

        protected override FileLogger FileLogger
        {
            get
            {
                return _logger;
            }
        }

        protected override IEnumerable<Operation<CheckInstallationState>> Operations
        {
            get
            {
                return _operations;
            }
        }

        protected override CheckInstallationState _CreateInitialState()
        {
            return new CheckInstallationState(_layout);
        }

        protected override void _HandleException(ExceptionOperationInfo info)
        {
            FileLogger.System(info);
        }

        protected override void _HandleInfo(OperationInfo info)
        {
            FileLogger.System(info);
        }

        protected override void _HandleValidationFailure(ValidationFailureOperationInfo info)
        {
            FileLogger.System(info);
        }

        protected static Config _GetConfig(string filePath)
        {
            return Config.FromJsonFile(filePath);
        }

        private FileLogger _logger;

        /// <summary>
        /// Static, so a single CheckInstallationOperation is shared by every operator instance.
        /// </summary>
        private static Operation<CheckInstallationState>[] _operations = new Operation<CheckInstallationState>[]
        {
                new CheckInstallationOperation()
            };

        private ICheckInstallationLayout _layout = new CheckInstallationLayout();
    }
}

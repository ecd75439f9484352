/*
 * Copies the temporary config file into the install directory under the Constants.Config name. The
 * validator blocks the step unless the temp config exists. Consume builds a one-entry
 * source-to-destination map and hands it to FileHelper.CopyMappedFilePaths.
 */
using Quarivel.Installer.States;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quarivel.Installer.Operations
{
    public class CopyConfigFileOperation<TState> : Operation<TState> where TState : InstallerState
    {
        protected override IEnumerable<IStateValidator<TState>> Validators
        {
            get
            {
                return _validators;
            }
        }

        public override TState Consume(TState state)
        {
            FileHelper.CopyMappedFilePaths(_GetMappedConfigFile(state));
            return state;
        }

        public override string GetMessage(TState state)
        {
            return string.Format("Copying the file from {0} to {1}", state.GetTempConfigFilePath(), _GetDestPath(state));
        }

        private static IEnumerable<string> _GetConfigPath(TState state)
        {
            return new[] { state.GetTempConfigFilePath() };
        }

        private static IDictionary<string, string> _GetMappedConfigFile(TState state)
        {
            // Example: temp path T and install dir D give the map { T → Path.Combine(D,
            // Constants.Config) }; with a single key, ToDictionary cannot meet a duplicate.
            return _GetConfigPath(state).ToDictionary(file => file, file => _GetDestPath(state));
        }

        private static string _GetDestPath(TState state)
        {
            // The install directory is derived from the company and product in the temp config, so
            // that file is read again here.
            return Path.Combine(state.GetInstallDirPath(), Constants.Config);
        }

        private static IStateValidator<TState>[] _validators = new IStateValidator<TState>[]
        {
            new FilesExistStateValidator<TState>(st => st.GetTempConfigFilePath())
        };
    }
}

/*
 * Consume does no work. The step validates that the temporary config file exists before later
 * steps read company and product from it, and it logs which file is being used.
 */
using Quarivel.Installer.States;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;
using System.Collections.Generic;

namespace Quarivel.Installer.Operations
{
    public class InitializeOperation<TState> : Operation<TState> where TState : InstallerState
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
            return state;
        }

        public override string GetMessage(TState state)
        {
            return StringsHelper.GetList("Using the following files for initialization:", _GetFilePaths(state));
        }

        private static IEnumerable<string> _GetFilePaths(TState state)
        {
            return new[]
            {
                state.GetTempConfigFilePath()
            };
        }

        /// <summary>
        /// The message and the validator share _GetFilePaths, so the file named in the log is the
        /// same file that is checked.
        /// </summary>
        private static readonly IStateValidator<TState>[] _validators = new IStateValidator<TState>[]
        {
            new FilesExistStateValidator<TState>(st => _GetFilePaths(st))
        };
    }
}

/*
 * Copies each staged executable in the state's exe map to its install destination; the validator
 * checks that the staged sources, which are the map's keys, exist.
 */
using System.Collections.Generic;
using System.Linq;
using Quarivel.Installer.States;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;

namespace Quarivel.Installer.Operations
{
    public class CopyExeFilesOperation<TState> : Operation<TState> where TState : InstallerState
    {
        /// <summary>
        /// Static for each closed generic type; the lambda reads the state passed to it, so one
        /// instance serves every call.
        /// </summary>
        private static readonly IStateValidator<TState>[] _validators = new IStateValidator<TState>[] { new FilesExistStateValidator<TState>(st => _GetSourceExes(st)) };

        protected override IEnumerable<IStateValidator<TState>> Validators { get { return _validators; } }

        public override TState Consume(TState state)
        {
            FileHelper.CopyMappedFilePaths(state.GetMappedExeFilePaths());
            return state;
        }
        
        public override string GetMessage(TState state)
        {
            IEnumerable<string> message = state.GetMappedExeFilePaths()
                .Select(kvp => $"Copying file {kvp.Key} to {kvp.Value}");
            return string.Join(System.Environment.NewLine, message);
        }
        
        /// <summary>
        /// A null state yields no paths instead of throwing.
        /// </summary>
        private static IEnumerable<string> _GetSourceExes(TState state) => state?.GetMappedExeFilePaths().Keys ?? Enumerable.Empty<string>();
    }
}

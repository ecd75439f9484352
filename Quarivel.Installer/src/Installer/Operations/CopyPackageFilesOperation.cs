/*
 * Copies the staged .nupkg into the install's packages folder using the state's package map. Its
 * validators require the install directory and each staged source to exist, so the install
 * directory has to be created first, as CreateDirectoriesOperation does.
 */
using System.Collections.Generic;
using System.Linq;
using Quarivel.Installer.States;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;

namespace Quarivel.Installer.Operations
{
    public class CopyPackageFilesOperation<TState> : Operation<TState> where TState : InstallerState
    {
        private static readonly IStateValidator<TState>[] _validators = new IStateValidator<TState>[] {
            new DirectoriesExistStateValidator<TState>(st => st.GetInstallDirPath()),
            new FilesExistStateValidator<TState>(st => _GetPkgFileKeys(st))
        };

        protected override IEnumerable<IStateValidator<TState>> Validators { get { return _validators; } }

        public override TState Consume(TState state)
        {
            FileHelper.CopyMappedFilePaths(state.GetMappedPkgFilePaths());
            return state;
        }
        
        public override string GetMessage(TState state)
        {
            IEnumerable<string> message = state.GetMappedPkgFilePaths()
                .Select(kvp => $"Copying file {kvp.Key} to {kvp.Value}");
            return string.Join(System.Environment.NewLine, message);
        }
        
        /// <summary>
        /// Only the sources are checked; destinations under packages are not validated here.
        /// </summary>
        private static IEnumerable<string> _GetPkgFileKeys(TState state) => state.GetMappedPkgFilePaths().Select(kvp => kvp.Key);
    }
}

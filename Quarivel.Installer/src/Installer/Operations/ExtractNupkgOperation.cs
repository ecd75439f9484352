/*
 * Adapts the shared nupkg extraction to installer state. The package path comes from the layout,
 * and the contents go into the app version folder. A validator requires the nupkg file to exist
 * before extraction.
 */
using Quarivel.Installer.States;
using Quarivel.Shared.Validation;
using System.Collections.Generic;

namespace Quarivel.Installer.Operations
{
    public class ExtractNupkgOperation<TState> : Shared.Operations.ExtractNupkgOperation<TState> where TState : InstallerState
    {
        protected override IEnumerable<IStateValidator<TState>> Validators
        {
            get
            {
                return _validators;
            }
        }

        protected override string GetNupkgFilePath(TState state)
        {
            return state.GetNupkgFilePath();
        }

        protected override string GetDestinationDirPath(TState state)
        {
            // This folder path is built from the company and product in the config.
            return state.GetAppVersionFolderPath();
        }

        private static readonly IStateValidator<TState>[] _validators = new IStateValidator<TState>[]
        {
            new FilesExistStateValidator<TState>(st => st.GetNupkgFilePath())
        };
    }
}

/*
 * Copies the downloaded nupkg from the temp folder into the install's packages folder, overwriting
 * a file of the same name and retrying on IO errors. Both paths take their file name from the
 * release's nupkg source, and the validator requires the temp copy to exist first.
 */
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;
using System.Collections.Generic;
using System.IO;

namespace Quarivel.Updater.Operations
{
    class CopyNupkgToInstallDirOperation : Operation<PerformUpdateAppState>
    {
        protected override IEnumerable<IStateValidator<PerformUpdateAppState>> Validators => _validators;

        static readonly IStateValidator<PerformUpdateAppState>[] _validators = new IStateValidator<PerformUpdateAppState>[]
        {
            new FilesExistStateValidator<PerformUpdateAppState>(state => state.NupkgTempFilePath),
        };

        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            Retries.IO.Execute(() => File.Copy(state.NupkgTempFilePath, state.NupkgFilePath, true));

            return state;
        }

        public override string GetMessage(PerformUpdateAppState state)
        {
            return $"Copying {state.NupkgTempFilePath} to {state.NupkgFilePath}";
        }
    }
}

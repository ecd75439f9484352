/*
 * Adapts the shared nupkg extraction to an app update. The package is read from the temp download
 * and unpacked into a folder under the install directory named by the latest release's AppDirName.
 * The validator requires the temp package to exist first.
 */
using System.Collections.Generic;
using System.IO;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;

namespace Quarivel.Updater.Operations
{
    class ExtractNupkgOperation : Quarivel.Shared.Operations.ExtractNupkgOperation<PerformUpdateAppState>
    {
        protected override IEnumerable<IStateValidator<PerformUpdateAppState>> Validators => _validators;

        static readonly IStateValidator<PerformUpdateAppState>[] _validators = new IStateValidator<PerformUpdateAppState>[]
        {
            new FilesExistStateValidator<PerformUpdateAppState>(st => st.NupkgTempFilePath),
        };

        protected override string GetNupkgFilePath(PerformUpdateAppState state) => state.NupkgTempFilePath;

        protected override string GetDestinationDirPath(PerformUpdateAppState state) =>
            Path.Combine(state.InstallDirectoryPath, state.Releases.Latest.AppDirName);
    }
}

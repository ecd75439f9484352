/*
 * Copies the package's Quarivel folder into the temp directory and drops the service executable
 * unless this is a machine install. The overrides take the package path, destination and file list
 * from the same state.
 */
namespace Quarivel.Updater.Operations
{
    using System.Collections.Generic;
    using System.Linq;
    using NuGet;
    using Shared;
    using Constants = Shared.Constants;
    using Shared.Operations;
    using Shared.Validation;

    /// <summary>
    /// Unpacks only the package's Quarivel folder into the temp directory, which the UpdateQuarivel
    /// verb reads later.
    /// </summary>
    internal class ExtractQuarivelFilesToTempDirectoryOperation : ExtractNupkgFilesOperation<PerformUpdateAppState>
    {
        protected override string GetNupkgFilePath(PerformUpdateAppState state) => state.NupkgTempFilePath;

        protected override string GetDestinationDirPath(PerformUpdateAppState state) => state.TempDirectoryPath;

        /// <summary>
        /// A per-user install drops any file whose path merely contains the service exe name.
        /// ToArray runs the filter once.
        /// </summary>
        protected override IEnumerable<IPackageFile> GetNupkgFiles(PerformUpdateAppState state) =>
            GetZipPackage(state)
            .GetFiles(Constants.QuarivelDirName)
            .Where(packageFile => state.IsMachineInstall || !packageFile.Path.Contains(Constants.ServiceExe))
            .ToArray();

        /// <summary>
        /// Opens the same nupkg path that GetNupkgFilePath returns.
        /// </summary>
        protected override ZipPackage GetZipPackage(PerformUpdateAppState state) => new ZipPackage(state.NupkgTempFilePath);
    }
}

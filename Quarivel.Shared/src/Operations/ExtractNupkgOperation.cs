using System.Collections.Generic;
using NuGet;

namespace Quarivel.Shared.Operations
{
    /// <summary>
    /// Extracts the whole package (every file but the package metadata) into the destination directory.
    /// </summary>
    public abstract class ExtractNupkgOperation<TState> : ExtractNupkgFilesOperation<TState>
    {
        protected override IEnumerable<IPackageFile> GetNupkgFiles(TState state) => GetZipPackage(state).GetFiles();
    }
}

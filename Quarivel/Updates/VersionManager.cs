using System.Linq;
using Quarivel.Shared.Helpers;

namespace Quarivel.Updates
{
    public class VersionManager
    {
        private readonly string _installDirectoryPath;

        public VersionManager(string installDirectoryPath)
        {
            _installDirectoryPath = installDirectoryPath;
        }

        /// <summary>
        /// The app-&lt;version&gt; directory with the highest version; the install directory itself when there is none.
        /// </summary>
        public string GetLatestAppDirPath() =>
            VersionHelper.GetAppDirs(_installDirectoryPath).OrderByDescending(VersionHelper.FromAppDir).DefaultIfEmpty(_installDirectoryPath).First();
    }
}

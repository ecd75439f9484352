using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quarivel.Shared.Helpers
{
    /// <summary>
    /// After an update the two newest app directories stay (the new one and the one the running app may still
    /// use) and only the newest nupkg stays; older ones are deleted.
    /// </summary>
    public static class PruningHelper
    {
        private const int AppDirsToKeep = 2;
        private const int NupkgsToKeep = 1;

        public static IEnumerable<string> GetPruneableAppDirs(string installDirPath) =>
            VersionHelper.GetAppDirs(installDirPath).OrderByDescending(VersionHelper.FromAppDir).Skip(AppDirsToKeep).ToArray();

        public static IEnumerable<string> GetPruneableNupkgFiles(string packagesDirPath) =>
            (Directory.Exists(packagesDirPath) ? Directory.GetFiles(packagesDirPath, "*.nupkg") : new string[0])
                .OrderByDescending(VersionHelper.FromNupkgFile).Skip(NupkgsToKeep).ToArray();

        public static void PruneAppDirs(string installDirPath)
        {
            foreach (var dirPath in GetPruneableAppDirs(installDirPath))
            {
                Directory.Delete(dirPath, true);
            }
        }

        public static void PruneNupkgs(string packagesDirPath)
        {
            foreach (var filePath in GetPruneableNupkgFiles(packagesDirPath))
            {
                File.Delete(filePath);
            }
        }
    }
}

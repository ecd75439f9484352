/*
 * Base for the install layouts. It turns a company and product into install, package, log and
 * version-folder paths, and maps files staged in the working directory to their install targets.
 * Subclasses choose the install root and the install type, and most other paths derive from
 * GetInstallDirPath and the .nupkg found in the working directory. The mapped dictionaries pair
 * each staged source path with its destination, and the copy operations consume them. The version
 * folder and the version string both come from that .nupkg, so it has to be present before those
 * calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Layouts;
using Version = System.Version;

namespace Quarivel.Installer.Layouts
{
    public abstract class InstallerLayout : IInstallerLayout, IRegistryLayout
    {
        /// <summary>
        /// Staged for every install type; MachineInstallerLayout adds the service exe through
        /// ExeFileNames.
        /// </summary>
        protected static readonly IEnumerable<string> BaseExeFileNames = new[] { Constants.UninstallerExe, Constants.UpdaterExe };

        /// <summary>
        /// Read once when the type initializes, so later changes to the working directory are not
        /// seen.
        /// </summary>
        private static readonly string _currentTempDirPath = Directory.GetCurrentDirectory();

        public abstract IInstallType InstallType { get; }

        public abstract string GetInstallDirPath(string company, string product);

        public abstract string GetInstallPkgDirPath(string company, string product);

        public string GetCurrentTempDirPath() => _currentTempDirPath;

        /// <summary>
        /// Recomputed on each access, so the working directory is rescanned for the .nupkg every
        /// time.
        /// </summary>
        protected IEnumerable<string> PkgFileNames => new[] { _GetNupkgFileName() };

        private string _GetNupkgFileName() => Path.GetFileName(GetNupkgFilePath());

        protected virtual IEnumerable<string> ExeFileNames => BaseExeFileNames;
        
        public IRegistryHelper RegistryHelper => InstallType.RegistryHelper;

        private IEnumerable<string> _GetTempPkgFilePaths() => PkgFileNames.Select(_GetTempFilePath).ToArray();

        public IDictionary<string, string> GetMappedPkgFilePaths(string company, string product)
        {
            var installDirPath = GetInstallPkgDirPath(company, product);

            // Keys are staged paths and values keep the same file name under the packages folder,
            // e.g. <work>\x.nupkg maps to <install>\packages\x.nupkg.
            return _GetTempPkgFilePaths().ToDictionary(filePath => filePath, filePath => _GetInstallPkgFilePath(filePath, installDirPath));
        }

        private IEnumerable<string> _GetTempExeFilePaths() => ExeFileNames.Select(_GetTempFilePath).ToArray();

        public IDictionary<string, string> GetMappedExeFilePaths(string company, string product)
        {
            // Unlike the package map, the destination name gets the product as a prefix; see
            // _GetInstallExeFilePath.
            return _GetTempExeFilePaths().ToDictionary(filePath => filePath, filePath => _GetInstallExeFilePath(filePath, company, product));
        }

        public string GetTempConfigFilePath() => Path.Combine(GetCurrentTempDirPath(), Constants.Config);

        public string GetNupkgFilePath() => _GetTempNupkgFilePath();

        public string GetAppVersionFolderPath(string company, string product) => Path.Combine(GetInstallDirPath(company, product), _GetAppVersionFolder(VersionHelper.FromNupkgFile(GetNupkgFilePath())));

        // e.g. "app-1.2.7"
        private static string _GetAppVersionFolder(string version) => $"app-{version}";

        private static string _GetAppVersionFolder(Version version) => _GetAppVersionFolder(version.ToString());

        public virtual IEnumerable<string> GetShortcutDirPaths() => InstallType.DefaultShortcutPaths;

        public string GetLocalLogDirPath(string company, string product) => Path.Combine(GetInstallDirPath(company, product), Constants.LogDirName);

        public string GetLocalLogFilePath(string company, string product) => Path.Combine(GetLocalLogDirPath(company, product), Constants.SystemLogFileName);

        public string GetSystemLogDirPath() => Path.Combine(Path.GetTempPath(), Constants.QuarivelDirName);

        // Only the system log has a file path that includes the company/product name.
        // We do this so that multiple packages on the same machine will not write to 
        // the same log file.
        public string GetSystemLogFilePath(string company, string product) => Path.Combine(GetSystemLogDirPath(), company, product, Constants.SystemLogFileName);
        
        public string GetLatestAppDirPath(string company, string product)
        {
            string rootDir = GetInstallDirPath(company, product);
            // When rootDir is absolute, as both shown subclasses make it, EnumerateDirectories
            // yields full paths, and Path.Combine returns a rooted second part unchanged.
            return Path.Combine(rootDir, _GetLatestAppDirName(rootDir));
        }
        
        public string GetLatestIconFilePath(string company, string product) => Path.Combine(GetLatestAppDirPath(company, product), Constants.Icon);

        public string GetVersion() => VersionHelper.FromNupkgFile(GetNupkgFilePath()).ToString();

        /// <summary>
        /// If several .nupkg files exist, the order GetFiles returns decides which one wins. With
        /// none, the empty name makes the mapped package key collapse to the working directory
        /// itself, because Path.Combine ignores an empty second part.
        /// </summary>
        private string _GetTempNupkgFilePath() => Directory.GetFiles(GetCurrentTempDirPath(), "*.nupkg").FirstOrDefault() ?? string.Empty;

        private string _GetTempFilePath(string fileName) => Path.Combine(GetCurrentTempDirPath(), fileName);

        private string _GetInstallPkgFilePath(string filePath, string dirPath) => Path.Combine(dirPath, Path.GetFileName(filePath));

        private string _GetInstallExeFilePath(string filePath, string company, string product)
        {
            // E.g. product Notes and staged Updater.exe give <install dir>\NotesUpdater.exe, the
            // same prefix AddUninstallRegistryOperation uses for the uninstaller path.
            var fileName = product + Path.GetFileName(filePath);
            return Path.Combine(GetInstallDirPath(company, product), fileName);
        }

        private static string _GetLatestAppDirName(string rootDir)
        {
            // First cannot meet an empty sequence because _GetAppDirNames pads it with one empty
            // entry; the highest VersionHelper.FromAppDir value wins.
            return _GetAppDirNames(rootDir).OrderByDescending(dirPath => VersionHelper.FromAppDir(dirPath)).First();
        }

        // The no-op default is necessary for first-run where the app directory
        // will not exist yet.
        private static IEnumerable<string> _GetAppDirNames(string rootDir)
        {
            // Throws if rootDir itself is missing; the default only covers a root that exists but
            // holds no app-version folders.
            return Directory.EnumerateDirectories(rootDir)
                .Where(VersionHelper.IsAppDir)
                .DefaultIfEmpty(string.Empty);
        }

        /// <summary>
        /// Virtual, but by default it defers to the install type's registry layout.
        /// </summary>
        public virtual string GetUninstallRegistryPath(string company, string product) => InstallType.RegistryLayout.GetUninstallRegistryPath(company, product);
    }
}

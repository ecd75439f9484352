/*
 * Resolves the paths used to check an existing installation: the config file beside the running
 * assembly, the per-user and per-machine install roots for a company and product, and the
 * per-company and per-product system log under the temp directory.
 */
using System.IO;
using System.Reflection;
using Quarivel.Shared;

namespace Quarivel.Installer.Layouts
{
    public class CheckInstallationLayout : ICheckInstallationLayout
    {
        /// <summary>
        /// Comes from the executing assembly's file location, not the working directory, so the
        /// config path follows wherever this binary sits.
        /// </summary>
        private string _currentDirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public string GetConfigFilePath() => Path.Combine(GetCurrentDirPath(), Constants.Config);

        public string GetCurrentDirPath() => _currentDirPath;

        public string GetLocalInstallDirPath(string company, string product) => Path.Combine(Constants.LocalAppDataDir, company, product);

        public string GetMachineInstallDirPath(string company, string product) => Path.Combine(Constants.ProgramFilesDir, company, product);

        public string GetSystemLogDirPath() => Path.Combine(Path.GetTempPath(), Constants.QuarivelDirName);

        public string GetSystemLogFilePath(string company, string product) => Path.Combine(GetSystemLogDirPath(), company, product, Constants.SystemLogFileName);
    }
}

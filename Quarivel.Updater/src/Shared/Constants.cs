/*
 * Holds the verb names, file and folder names, folder paths and the pipe URI that the installer,
 * updater and service code share. The const fields are copied into each calling assembly when it
 * is compiled, so changing one needs those callers rebuilt. The static readonly fields are read at
 * run time instead.
 */
using System.IO;

namespace Quarivel.Shared
{
    internal static class Constants
    {
        // Installer Command Verbs
        public const string InstallVerb = "install";
        public const string FirstRunVerb = "firstrun";
        public const string UpdateVerb = "update";
        public const string UninstallVerb = "uninstall";
        public const string InfoVerb = "info";
        public const string ValidationFailureVerb = "validationfailure";
        public const string ExceptionVerb = "exception";

        // Others
        public static readonly string Releases = "RELEASES";
        public static readonly string Config = "CONFIG";
        public static readonly string Packages = "packages";
        /// <summary>
        /// Resolved once, when the type is initialized, so a process running under another account
        /// gets that account's folder.
        /// </summary>
        public static readonly string LocalAppDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        public static readonly string ProgramFilesDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
        public const string LockFileName = ".lock";

        public static readonly string InstallerExe = "Installer.exe";
        public static readonly string UninstallerExe = "Uninstaller.exe";
        public static readonly string UpdaterExe = "Updater.exe";
        public static readonly string ServiceExe = "Service.exe";
        public static readonly string SetupExe = "Setup.exe";
        public static readonly string RcEditExe = "rcedit.exe";

        public static readonly string Icon = "icon.ico";

        public static readonly string QuarivelDirName = "quarivel";
        public static readonly string SystemLogFileName = "quarivel.log.txt";
        public static readonly string PackagerLogFileName = "quarivel.packager.log.txt";
        public static readonly string LogDirName = "logs";
        /// <summary>
        /// The taskbar pinned-shortcuts folder under the roaming application data directory.
        /// </summary>
        public static readonly string UserPinnedLocationsDirPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Microsoft\\Internet Explorer\\Quick Launch\\User Pinned\\Taskbar");
        public const string DateFormat = "MM/dd/yyyy HH:mm:ss tt";

        public const string ServiceBaseUri = "net.pipe://localhost/";
    }
}

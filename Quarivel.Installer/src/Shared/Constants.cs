/*
 * Shared file names, folder names, command-line verbs and formats. The folder paths are resolved
 * once, for the current user, when the class first loads.
 */
using System;
using System.IO;

namespace Quarivel.Shared
{
    internal static class Constants
    {
        public static readonly string Releases = "RELEASES";
        public static readonly string Config = "CONFIG";
        public static readonly string Packages = "packages";
        public static readonly string LocalAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// The 32-bit Program Files folder, root of machine installs.
        /// </summary>
        public static readonly string ProgramFilesDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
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
        /// Lies under the current user's roaming application data folder.
        /// </summary>
        public static readonly string UserPinnedLocationsDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer\Quick Launch\User Pinned\Taskbar");

        /// <summary>
        /// Const values are copied into each assembly that uses them at compile time, so changing
        /// one means rebuilding those callers.
        /// </summary>
        public const string InstallVerb = "install";
        /// <summary>
        /// LaunchApplicationOperation also passes this as a literal, so the two must stay equal.
        /// </summary>
        public const string FirstRunVerb = "firstrun";
        public const string UpdateVerb = "update";
        public const string UninstallVerb = "uninstall";
        public const string InfoVerb = "info";
        public const string ValidationFailureVerb = "validationfailure";
        public const string ExceptionVerb = "exception";
        public const string LockFileName = ".lock";
        public const string DateFormat = "MM/dd/yyyy HH:mm:ss tt";
        /// <summary>
        /// Named-pipe base address, local machine only.
        /// </summary>
        public const string ServiceBaseUri = "net.pipe://localhost/";
    }
}

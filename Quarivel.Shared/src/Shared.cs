/*
 * Defines the command-line verbs read by CommandLineParser, the FluentValidation validators that
 * check parsed values, and shared name and path constants. UpdateAppOptions and
 * UpdateQuarivelOptions inherit install directory, company and product from a common abstract
 * base, while CleanUpdateOptions stands alone with only a temp directory. Checking happens in two
 * stages: the parser's Required flags only ensure an option was given, and the validators then
 * reject empty values, malformed URLs and directories that are missing on disk.
 */
using System;
using System.IO;
using CommandLine;
using FluentValidation;

namespace Quarivel.Shared
{
    /// <summary>
    /// Checks a parsed updateApp command; each RuleFor runs on its own, so an empty manifest URL
    /// reports both the NotEmpty failure and the invalid-url message.
    /// </summary>
    class UpdateAppOptionsValidator : AbstractValidator<UpdateAppOptions>
    {
        public UpdateAppOptionsValidator()
        {
            RuleFor(options => options.AppName).NotEmpty();
            RuleFor(options => options.Company).NotEmpty();
            RuleFor(options => options.Product).NotEmpty();
            RuleFor(options => options.ReleaseManifestUrl).NotEmpty();
            // Only absolute URIs pass, so a relative value such as releases/manifest is rejected;
            // the message quotes the value given.
            RuleFor(options => options.ReleaseManifestUrl).Must(manifestUrl => Uri.IsWellFormedUriString(manifestUrl, UriKind.Absolute)).WithMessage((_, argValue) => $"Invalid url: `{argValue}`");
            RuleFor(options => options.InstallDirectoryPath).NotEmpty();
            // Directory.Exists runs at validation time, so the install directory must already
            // exist, and a path naming a file fails as well.
            RuleFor(options => options.InstallDirectoryPath).Must(Directory.Exists).WithMessage((_, argValue) => $"Required path does not exist on disk: `{argValue}`");
        }
    }

    /// <summary>
    /// Checks a parsed updateQuarivel command. Both the install and temp directories must already
    /// exist on disk.
    /// </summary>
    class UpdateQuarivelOptionsValidator : AbstractValidator<UpdateQuarivelOptions>
    {
        public UpdateQuarivelOptionsValidator()
        {
            RuleFor(options => options.Company).NotEmpty();
            RuleFor(options => options.Product).NotEmpty();
            RuleFor(options => options.InstallDirectoryPath).NotEmpty();
            RuleFor(options => options.InstallDirectoryPath).Must(Directory.Exists).WithMessage((_, argValue) => $"Required path does not exist on disk: `{argValue}`");
            RuleFor(options => options.TempDirectoryPath).NotEmpty();
            RuleFor(options => options.TempDirectoryPath).Must(Directory.Exists).WithMessage((_, argValue) => $"Required path does not exist on disk: `{argValue}`");
        }
    }

    /// <summary>
    /// The verb must be the first argument, with options passed as --name value; leaving out a
    /// Required option makes parsing fail before validation.
    /// </summary>
    [Verb("updateApp")]
    class UpdateAppOptions : OverlappingCommandLineOptions
    {
        [Option("releaseManifestUrl", Required = true)]
        public string ReleaseManifestUrl { get; set; }

        [Option("appName", Required = true)]
        public string AppName { get; set; }
    }

    [Verb("updateQuarivel")]
    class UpdateQuarivelOptions : OverlappingCommandLineOptions
    {
        [Option("tempDirectoryPath", Required = true)]
        public string TempDirectoryPath { get; set; }
    }

    /// <summary>
    /// Does not derive from the shared base, so clean takes only a temp directory path.
    /// </summary>
    [Verb("clean")]
    class CleanUpdateOptions
    {
        [Option("tempDirectoryPath", Required = true)]
        public string TempDirectoryPath { get; set; }
    }

    /// <summary>
    /// Options common to updateApp and updateQuarivel; the parser reads these inherited properties
    /// for both verbs.
    /// </summary>
    abstract class OverlappingCommandLineOptions
    {
        [Option("installDirectoryPath", Required = true)]
        public string InstallDirectoryPath { get; set; }

        [Option("company", Required = true)]
        public string Company { get; set; }

        [Option("product", Required = true)]
        public string Product { get; set; }
    }

    static class Constants
    {
        public const string InstallVerb = "install";
        public const string FirstRunVerb = "firstrun";
        public const string UpdateVerb = "update";
        public const string UninstallVerb = "uninstall";
        public const string InfoVerb = "info";
        public const string ValidationFailureVerb = "validationfailure";
        public const string ExceptionVerb = "exception";
        public const string LockFileName = ".lock";
        public static readonly string Releases = "RELEASES";
        public static readonly string Config = "CONFIG";
        public static readonly string Packages = "packages";
        /// <summary>
        /// Resolved once, when Constants is first used; ProgramFilesX86 is the 32-bit Program Files
        /// folder.
        /// </summary>
        public static readonly string LocalAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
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
        public static readonly string PackagerLogFileName= "quarivel.packager.log.txt";
        public static readonly string LogDirName = "logs";
        /// <summary>
        /// Per-user roaming folder where Windows keeps taskbar-pinned shortcuts.
        /// </summary>
        public static readonly string UserPinnedLocationsDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer\Quick Launch\User Pinned\Taskbar");
        /// <summary>
        /// Month comes first, hours use the 24-hour clock, and an AM/PM designator follows.
        /// </summary>
        public const string DateFormat = "MM/dd/yyyy HH:mm:ss tt";
        /// <summary>
        /// Base address for WCF named-pipe endpoints on the local machine.
        /// </summary>
        public const string ServiceBaseUri = "net.pipe://localhost/";
    }
}

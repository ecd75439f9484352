namespace Veldalin.Ditto.Helpers
{
    using System;
    using System.Linq;
    using System.Management;
    using System.Reflection;
    using Veldalin.Ditto.IO;
    using System.Runtime.InteropServices;

    public static class AppInfoHelper
    {
        public static string Name { get; } = "Veldalin Extracts";

        /// <summary>
        /// Example: "Veldalin Extracts" becomes "VeldalinExtracts", used in the update package name
        /// and the user agent.
        /// </summary>
        public static string NameWithoutSpaces => Name.Replace(" ", string.Empty);

        public static string Company { get; } = "Veldalin Technologies";

        /// <summary>
        /// Read once at type load from the executing assembly, so every caller sees the same
        /// version.
        /// </summary>
        private static Version _applicationVersion = Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Returns the operating system version. For example, "10.0.22623" or "22624".
        /// </summary>
        /// <returns>
        /// The operating system version. For example, "10.0.22623" or "22624".
        /// </returns>
        public static string GetOsVersion()
        {
            try
            {
                // Environment.OSVersion may report an older, compatibility-shimmed version, so WMI
                // is asked first and this value is only the fallback.
                var osVersion = Environment.OSVersion.Version.ToString();

                using (var searcher = new ManagementObjectSearcher("SELECT version FROM Win32_OperatingSystem"))
                {
                    using (var results = searcher.Get())
                    {
                        var queryObject = results.Cast<ManagementBaseObject>().FirstOrDefault();
                        return queryObject?.Properties["version"].Value?.ToString() ?? osVersion;
                    }
                }
            }
            catch (Exception)
            {
                // Any WMI failure becomes an empty string, so the user agent and reports still
                // build.
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns "X64" or "X86".
        /// </summary>
        public static string GetOsArchitecture()
        {
            return RuntimeInformation.OSArchitecture.ToString();
        }

        public static string GetApplicationVersion()
        {
            return _applicationVersion.ToString(3);
        }

        /// <summary>
        /// Very specialized parsing helper method intended for updating version label in bottom right
        /// corner of the window; should be only consumer of this method.
        /// </summary>
        /// <returns></returns>
        public static (int, int, int, int) GetApplicationVersionParts()
        {
            return (_applicationVersion.Major, _applicationVersion.Minor, _applicationVersion.Build, _applicationVersion.Revision);
        }

        /// <summary>
        /// Determine if the application is running in its installed location or not. This should be
        /// used to avoid invoking application actions directly from the project output directories.
        /// </summary>
        /// <returns></returns>
        public static bool IsInstalledApp()
        {
            var executingDirPath = Path2.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // A plain prefix comparison without case folding; a sibling folder whose name begins
            // with the root path would also match.
            return executingDirPath != null && executingDirPath.StartsWith(InstallationRootDirPath());
        }

        /// <summary>
        /// Generate string value composed of system manufacturer and model name, for example "Razer Inc./Razer Blade 15 Gaming Laptop".
        /// </summary>
        public static string GetManufactureAndModel()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT manufacturer, model FROM Win32_ComputerSystem"))
                {
                    using (var results = searcher.Get())
                    {
                        var queryObject = results.Cast<ManagementBaseObject>().FirstOrDefault();

                        string manufacturerValue = null, modelValue = null;

                        if (queryObject != null)
                        {
                            manufacturerValue = queryObject.Properties["manufacturer"].Value?.ToString();
                            modelValue = queryObject.Properties["model"].Value?.ToString();
                        }

                        // Missing values leave an empty side, for example "/model" or just "/";
                        // control characters are removed because this text goes into the user
                        // agent header.
                        return RemoveControlCharacters($"{manufacturerValue}/{modelValue}");
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string RemoveControlCharacters(string input)
        {
            return new string(input.Where(c => !char.IsControl(c)).ToArray());
        }

        internal static string InstallationRootDirPath()
        {
            // ClickOnce publication drops the current version by launching this: %LocalAppData%\Veldalin Technologies\VeldalinExtracts\veldalin.ditto.exe
            // But we want our installer's root directory which is "%LocalAppData%\Veldalin Technologies\Veldalin Extracts".
            return Path2.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Company, Name);
        }

        /// <summary>
        /// Returns the release stage name; useful for distinguishing
        /// between raw errors (exceptions) that occur in different environments.
        /// </summary>
        public static string EnvironmentString
        {
            get
            {
                return "Production";
            }
        }

        /// <summary>
        /// Example: "VeldalinExtracts/2.5.1 (Windows NT 10.0.19045 X64) (Dell Inc./Latitude 5420)";
        /// a failed lookup leaves its slot empty.
        /// </summary>
        public static string BuildUserAgentString()
        {
            return NameWithoutSpaces + "/" + GetApplicationVersion() +
                   " (Windows NT " + GetOsVersion() + " " + GetOsArchitecture() + ") (" + GetManufactureAndModel() + ")";
        }
    }
}

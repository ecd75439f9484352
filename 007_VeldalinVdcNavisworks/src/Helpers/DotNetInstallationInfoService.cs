using Microsoft.Win32;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// Reads the installed .NET Framework 4.x release from the registry, for the startup analytics event.
    /// </summary>
    public static class DotNetInstallationInfoService
    {
        private const string NdpKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";

        /// <summary>
        /// The raw release number and the version it stands for; ("", "") when no 4.5+ release is recorded.
        /// </summary>
        public static (string raw, string pretty) GetAnalyticsFormat()
        {
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(NdpKey))
            {
                if (!(key?.GetValue("Release") is int release))
                    return (string.Empty, string.Empty);
                return (release.ToString(), ToVersion(release));
            }
        }

        private static string ToVersion(int release)
        {
            if (release >= 533320) return "4.8.1";
            if (release >= 528040) return "4.8";
            if (release >= 461808) return "4.7.2";
            if (release >= 461308) return "4.7.1";
            if (release >= 460798) return "4.7";
            if (release >= 394802) return "4.6.2";
            if (release >= 394254) return "4.6.1";
            if (release >= 393295) return "4.6";
            if (release >= 379893) return "4.5.2";
            if (release >= 378675) return "4.5.1";
            return "4.5";
        }
    }
}

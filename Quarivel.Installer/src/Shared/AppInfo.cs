/*
 * Reports this assembly's product version and a fixed release-stage name for error reporting.
 */
using System.Diagnostics;

namespace Quarivel.Shared
{
    internal static class AppInfo
    {
        public static string VersionString => FileVersionInfo.GetVersionInfo(typeof(AppInfo).Assembly.Location).ProductVersion;

        public static string EnvironmentString => "Production";
    }
}

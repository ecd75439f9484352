/*
 * Supplies the assembly file's product version, read from disk, and a fixed environment label.
 */
using System.Diagnostics;
using System.Reflection;

namespace Quarivel.Shared
{
    internal static class AppInfo
    {
        public static string VersionString => FileVersionInfo.GetVersionInfo(typeof(AppInfo).Assembly.Location).ProductVersion;
        public static string EnvironmentString => "Production";
    }
}

/*
 * Shared names and identifiers for the plugins, mostly compile-time constants, plus a few values
 * computed once in the static initializer from the runtime, the executing assembly's metadata and
 * version, and a helper.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace Veldalin.Vdc.Utilities
{
    using System;
    using Veldalin.Vdc.Utilities.Helpers;

    /// <summary>
    /// Veldalin VDC Shared Constants
    /// </summary>
	public static class AppInfo
	{
	    public const string ApplicationName = "Veldalin VDC Plugins";
        /// <summary>
        /// Removes every space, so "Veldalin VDC Plugins" becomes "VeldalinVDCPlugins".
        /// </summary>
        public static string ApplicationNameWithoutSpaces { get; } = ApplicationName.Replace(" ", string.Empty);
        public const string TokenName = "token";
	    public const string CompanyName = "Veldalin";
        public const string Company = "Veldalin Technologies";
        public static string OSName => "WINDOWS";
        /// <summary>
        /// Strips the prefix from the runtime's OS description, e.g. "Microsoft Windows 10.0.19045"
        /// becomes "10.0.19045"; other text is kept as is.
        /// </summary>
        public static string OSVersion { get; } = RuntimeInformation.OSDescription.Replace("Microsoft Windows ", string.Empty);
        public const string Product = "Veldalin VDC";
        public static string Device { get; } = ProcessHelper.GetDevice();
        /// <summary>
        /// A random GUID made once per process, so it differs on every start.
        /// </summary>
        public static string DeviceId { get; } = Guid.NewGuid().ToString();
        public const string PublisherName = "nw_publisher";
	    public const string ServiceDirName = "Service";
	    public const string ServiceFileName = "Veldalin.Vdc.Service.exe";
	    public const string ServiceName = "Veldalin VDC";
	    public const string ProcessName = "Veldalin.VDC";
        public const string PluginsDirName = "Plugins";
        public const string BundleName = "veldalin.vdc.bundle";
        private const string QUARIVEL_BUCKET_NAME = "BucketName";
        public static string QuarivelBucket { get; } = GetQuarivelBucket();
        public static string Version { get; } = GetVersion();

        internal static string EnvironmentString => "Production"; 
        /// <summary>
        /// Returns the value of the first metadata entry whose key is exactly "BucketName"; with
        /// none it throws, and since a static initializer calls it, the failure surfaces as a
        /// TypeInitializationException.
        /// </summary>
        private static string GetQuarivelBucket()
        {
            foreach (var metadata in Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>())
            {
                if (metadata.Key == QUARIVEL_BUCKET_NAME)
                {
                    return metadata.Value;
                }
            }

            throw new System.MissingFieldException("BucketName missing from assembly metadata");
        }

        private static string GetVersion()
        {
            var asmInfo = Assembly.GetExecutingAssembly().GetName().Version;
            return $"{asmInfo.Major}.{asmInfo.Minor}.{asmInfo.Build}";
        }
    }
}

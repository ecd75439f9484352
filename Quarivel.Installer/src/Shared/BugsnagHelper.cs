/*
 * Sets up the Bugsnag client and forwards exceptions to it as errors. Initialize must run before
 * Error for reports to be sent; if setup throws, the failure is only traced and later errors go to
 * Trace instead.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Quarivel.Shared;
using Bugsnag;

namespace Quarivel.Shared
{
    internal static class BugsnagHelper
    {
        private const string API_KEY = "BUGSNAG_API_KEY";
        private static Client _client;

        public static void Initialize()
        {
            try
            {
                var config = new global::Bugsnag.Configuration(API_KEY)
                {
                    ReleaseStage = AppInfo.EnvironmentString,
                    ProjectNamespaces = new[] { "Quarivel.Installer", "Quarivel.Service", "Quarivel.Shared" },
                    ProjectRoots = new[] { _TryGetRepoRootPath() },
                    AppVersion = AppInfo.VersionString
                };

                _client = new Client(config);
                // Opens a session as part of setup; an exception here is caught by the same
                // handler.
                _client.SessionTracking.CreateSession();
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Busgnag initialization failed: {ex.ToString()}");
            }
        }

        public static void Error(Exception ex) => _Notify(ex, Severity.Error);

        private static void _Notify(Exception ex, Severity severity)
        {
            if (_client == null)
            {
                Trace.WriteLine($"Bugsnag not initialized, error happened: {ex.ToString()}");
                return;
            }

            _client.Notify(ex, severity);
        }

        /// <summary>
        /// The compiler fills in this source file's path. The root is the text before the first
        /// "\src", e.g. C:\repo\src\Quarivel.Shared\BugsnagHelper.cs gives C:\repo.
        /// </summary>
        private static string _TryGetRepoRootPath([CallerFilePath]string filePath = "")
        {
            try
            {
                int idx = filePath.IndexOf(@"\src");
                // idx > 0, so a path that begins with \src also gives an empty root.
                return (idx > 0) ? filePath.Substring(0, idx) : String.Empty;
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}

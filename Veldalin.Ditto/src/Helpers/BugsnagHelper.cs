/*
 * Reports exceptions to Bugsnag through one static client. Initialize must run first, because
 * every notify path uses the client it creates. It registers a callback that runs for each report
 * and adds the current user, company and project, the Windows product values read once at startup,
 * both architectures, and memory figures sampled at that moment. SetUser, SetCompany and
 * SetProject only store values, so they affect reports sent after the call. The public Error,
 * Fatal, Info and Warning methods choose the handled state and can attach key and value pairs as
 * an App Context tab.
 */
namespace Veldalin.Ditto.Helpers
{
    using System;
    using System.Linq;

    using Bugsnag;
    using Bugsnag.Payload;
    using Exception = System.Exception;

    using Microsoft.VisualBasic.Devices;
    using Microsoft.Win32;

    internal static class BugsnagHelper
    {
        private const string ApiKey = "<BUGSNAG_API_KEY>";

        private const string AppContextTabName = "App Context";
        private const string ArchitectureTabName = "Architecture";
        private const string MemoryInfoTabName = "MemoryInfo";

        private static Configuration _config;
        private static Client _client;

        /// <summary>
        /// Shared state read inside the BeforeNotify callback at report time, not when it is set. A
        /// null _user leaves the event's user as the client filled it.
        /// </summary>
        private static User _user;

        private static string _company;
        private static string _project;

        public static void Initialize()
        {
            _config = new Configuration(ApiKey)
            {
                ReleaseStage = AppInfoHelper.EnvironmentString,
                ProjectNamespaces = new[] { "Veldalin.DB", "Veldalin.Ditto" },
                ProjectRoots = new[] { _TryGetRepoRootPath() },
                AppVersion = AppInfoHelper.GetApplicationVersion()
            };

            _client = new Client(_config);

            // Read once here and captured by the callback below, so every report carries the
            // values found at startup.
            var (product, editionId, releaseId) = _TryGetWindowsProductVersion();

            var machineArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";

            // Architecture of executing application process doesn't directly relate to installation program; i.e. possible to have
            // an x64 installation program, and an x86 application process - check both in order to rule out issue with the already
            // unreliable ClickOnce deployment platform.
            var appArchitecture = Environment.Is64BitProcess ? "x64" : "x86";

            _client.BeforeNotify(report =>
            {
                if (_user != null)
                    report.Event.User = _user;

                report.Event.App.AddToPayload("Company", _company);

                report.Event.App.AddToPayload("Project", _project);

                report.Event.Device.AddToPayload("Windows OS", product);
                report.Event.Device.AddToPayload("Windows Edition", editionId);
                report.Event.Device.AddToPayload("Windows Release", releaseId);

                report.Event.Metadata.Add(ArchitectureTabName, new { Machine = machineArchitecture, Application = appArchitecture });

                // Sampled anew for each report, unlike the Windows values above. If the lookup
                // fails, all four are zero.
                var (physicalMemory, availablePhysicalMemory, totalMemory, workingSetMemory) = _TryGetMemoryInfo();
                report.Event.Metadata.Add(MemoryInfoTabName, new { PhysicalMemory = physicalMemory, AvailablePhysicalMemory = availablePhysicalMemory, TotalMemory = totalMemory, WorkingSetMemory = workingSetMemory });
            });

            _client.SessionTracking.CreateSession();
        }

        public static void SetUser(string id, string email, string name)
        {
            _user = new User { Id = id, Email = email, Name = name };
        }

        public static string GetUserEmail()
        {
            return _user?.Email;
        }

        public static void SetCompany(long? companyId, string companyName)
        {
            // For example, (42, "Alpha") gives "42 - Alpha", and a null id gives " - Alpha".
            _company = string.Format("{0} - {1}", companyId, companyName);
        }

        public static void SetProject(long? projectId, string projectName)
        {
            _project = string.Format("{0} - {1}", projectId, projectName);
        }

        /// <summary>
        /// Declared as an extension method, so callers can write ex.Error() as well as
        /// BugsnagHelper.Error(ex).
        /// </summary>
        public static void Error(this Exception ex)
        {
            _Notify(ex, Severity.Error);
        }

        public static void Error(Exception ex, params (string, object)[] metadata)
        {
            _Notify(ex, Severity.Error, metadata);
        }

        /// <summary>
        /// Marks the report as unhandled through HandledState.ForUnhandledException instead of
        /// choosing a severity.
        /// </summary>
        public static void Fatal(Exception ex)
        {
            _Notify(ex, HandledState.ForUnhandledException());
        }

        public static void Fatal(Exception ex, params (string, object)[] metadata)
        {
            _Notify(ex, HandledState.ForUnhandledException(), metadata);
        }

        public static void Info(Exception ex)
        {
            _Notify(ex, Severity.Info);
        }

        public static void Info(Exception ex, params (string, object)[] metadata)
        {
            _Notify(ex, Severity.Info, metadata);
        }

        public static void Warning(Exception ex)
        {
            _Notify(ex, Severity.Warning);
        }

        public static void Warning(Exception ex, params (string, object)[] metadata)
        {
            _Notify(ex, Severity.Warning, metadata);
        }

        private static void _Notify(Exception ex, Severity severity)
        {
            _Notify(ex, HandledState.ForUserSpecifiedSeverity(severity));
        }

        private static void _Notify(Exception ex, HandledState handledState)
        {
            // The overloads without metadata send no middleware, so no App Context tab is added.
            _client.Notify(ex, handledState);
        }

        private static void _Notify(Exception ex, Severity severity, params (string, object)[] metadata)
        {
            _Notify(ex, HandledState.ForUserSpecifiedSeverity(severity), metadata);
        }

        private static void _Notify(Exception ex, HandledState handledState, params (string, object)[] metadata)
        {
            var middleware = new Middleware(report =>
            {
                // Duplicate keys are merged: the pairs ("id", 1), ("id", 2), ("step", 3) give {id:
                // [1, 2], step: 3}. If metadata is null, appContext is null.
                var appContext = metadata?.GroupBy(k => k.Item1, v => v.Item2)
                                          .ToDictionary(k => k.Key, v => v.Count() == 1 ? v.First() : v.ToArray());

                report.Event.Metadata.AddToPayload(AppContextTabName, appContext);
            });

            _client.Notify(ex, handledState, middleware);
        }

        /// <summary>
        /// The compiler fills filePath with this source file's build-time path, and the part before
        /// the first "\src" is returned. For example,
        /// C:\work\Veldalin.Ditto\src\Helpers\BugsnagHelper.cs gives C:\work\Veldalin.Ditto. No
        /// match, or a match at index 0, gives an empty string.
        /// </summary>
        private static string _TryGetRepoRootPath([System.Runtime.CompilerServices.CallerFilePath] string filePath = "")
        {
            try
            {
                var idx = filePath.IndexOf("\\src");
                return idx > 0 ? filePath.Substring(0, idx) : String.Empty;
            }
            catch
            {
                return String.Empty;
            }
        }

        private static (string product, string editionId, string releaseId) _TryGetWindowsProductVersion()
        {
            try
            {
                // Registry.GetValue returns "n/a" when the value is missing but null when the key
                // is missing. ToString on that null then throws, and the catch returns three
                // nulls.
                var product = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", @"ProductName", "n/a").ToString();
                var editionId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", @"EditionId", "n/a").ToString();
                var releaseId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", @"ReleaseId", "n/a").ToString();
                return (product, editionId, releaseId);
            }
            catch
            {
                return (null, null, null);
            }
        }

        private static (ulong physicalMemory, ulong availablePhysicalMemory, long totalMemory, long workingSetMemory) _TryGetMemoryInfo()
        {
            try
            {
                var computerInfo = new ComputerInfo();
                var physicalMemory = computerInfo.TotalPhysicalMemory;
                var availablePhysicalMemory = computerInfo.AvailablePhysicalMemory;
                // false takes the count without waiting for a garbage collection first.
                var totalMemory = GC.GetTotalMemory(false);
                var workingSetMemory = Environment.WorkingSet;

                return (physicalMemory, availablePhysicalMemory, totalMemory, workingSetMemory);
            }
            catch
            {
                return (0, 0, 0, 0);
            }
        }
    }
}

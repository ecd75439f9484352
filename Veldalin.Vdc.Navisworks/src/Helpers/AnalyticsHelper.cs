/*
 * Sends a one-time startup analytics event and forwards other events to the analytics mediator,
 * logging each outcome. The constructor starts the startup report without awaiting it. If the
 * token file does not exist yet, a watcher on the temp folder waits for a file named "token" and
 * runs the report again once that file appears. A flag stops a second report after one has gone
 * through, and a report that throws clears the flag so a later attempt can run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public class AnalyticsHelper : IAnalyticsHelper, ISubscriber
    {
        private readonly IAnalyticsMediator _analyticsMediator;
        private readonly IVeldalinLogger _logMediator;
        /// <summary>
        /// Set once TrackEventAsync returns. That method catches its own errors, so a send that
        /// failed inside it still sets this flag.
        /// </summary>
        private bool IsStartupAnalyticsReported { get; set; }

        public AnalyticsHelper(IAnalyticsMediator analyticsMediator, IVeldalinLogger logMediator)
        {
            _analyticsMediator = analyticsMediator;
            _logMediator = logMediator;
            ReportStartupAnalyticsAsync().IgnoreExceptions();
        }

        private async Task ReportStartupAnalyticsAsync()
        {
            if (IsStartupAnalyticsReported) return;

            try
            {
                var tokenFileExists = TokenFileHelper.TokenFileExists();
                if (!tokenFileExists)
                {
                    // Without the token no event is sent; the watcher's Created handler calls this
                    // method again later.
                    WatchForTokenFileCreation();
                    return;
                }
                var navisworksVersion = Application.Version.RuntimeProductName;
                var (rawDotNetVersion, prettyDotNetVersion) = DotNetInstallationInfoService.GetAnalyticsFormat();
                var locale = new SettingsHelper().Locale;
                
                // The startup event carries no company id.
                await TrackEventAsync(
                    null, 
                    AnalyticKeys.Version,
                    new Dictionary<string, object>()
                    {
                        {"dot_net_raw_version", rawDotNetVersion},
                        {"dot_net_pretty_version", prettyDotNetVersion},
                        {"navisworks_version", navisworksVersion},
                        {"language", locale}
                    }
                ).ConfigureAwait(false);
                IsStartupAnalyticsReported = true;
            }
            catch (Exception e)
            {
                BugsnagHelper.Error(e);
                IsStartupAnalyticsReported = false;
            }
        }

        private FileSystemWatcher _watcher;
        private void WatchForTokenFileCreation()
        {
            // The filter matches only a file named exactly "token" directly in the temp folder,
            // because IncludeSubdirectories stays at its default of false.
            _watcher = new FileSystemWatcher
            {
                Path = SettingsHelper.GetTempPath(),
                NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName,
                Filter = "token",
                EnableRaisingEvents = true,
            };
            _watcher.Created += (source, e) =>
            {
                if (e.ChangeType != WatcherChangeTypes.Created) return;
                ReportStartupAnalyticsAsync().IgnoreExceptions();
                // The watcher is disposed after the first creation, so each watch gives one retry.
                _watcher?.Dispose();
            };
        }

        public async Task TrackEventAsync(long? companyId, string key, Dictionary<string, object> properties)
        {
            try
            {
                var success = await _analyticsMediator
                    .TrackEventAsync(companyId, key, properties)
                    .ConfigureAwait(false);
                // string.Join over the dictionary writes each KeyValuePair as "[key, value]"; for
                // example, a language entry of en gives "[language, en]".
                var propertiesText = properties == null
                    ? string.Empty
                    : string.Join(" ", properties);
                _logMediator.Information($"{nameof(ReportStartupAnalyticsAsync)} {key} {propertiesText} success: {success}");
            }
            catch (Exception e)
            {
                // Errors are logged and reported here rather than rethrown to the caller.
                _logMediator.Error($"Error reporting analytic {key}", e);
                BugsnagHelper.Error(e);
            }
        }
    }
}

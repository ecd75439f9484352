/*
 * Sends a one-off startup analytics event once a token-file check reports that the token exists.
 * OnCheckTokenFileExists starts ReportStartupAnalyticsAsync without awaiting it. That method
 * gathers the .NET version pair, the Revit version name and the locale, and hands them to
 * TrackEventAsync. TrackEventAsync sends them through a new AnalyticsMediator and logs the
 * outcome. The IsStartupAnalyticsReported flag makes later notifications send nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Veldalin.Vdc.Revit.Mediators;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Revit.Helpers
{
	public class AnalyticsHelper : IOnCheckTokenFileExists, ISubscriber
	{
		/// <summary>
		/// Taken from Application.VersionName when the helper is built and sent as revit_version.
		/// </summary>
		private readonly string version;
		private bool IsStartupAnalyticsReported { get; set; }

		public AnalyticsHelper(Application uiAppApplication)
		{
			version = uiAppApplication.VersionName;
		}

		public void OnCheckTokenFileExists(bool exists)
		{
			if (exists)
			{
				// The task is not awaited, so the handler returns at once and the report runs on
				// its own.
				ReportStartupAnalyticsAsync().IgnoreExceptions();
			}
		}

		private async Task ReportStartupAnalyticsAsync()
		{
			if (IsStartupAnalyticsReported)
			{
				return;
			}

			try
			{
				var (dotNetRawVersion, dotNetPrettyVersion) = DotNetInstallationInfoService.GetAnalyticsFormat();
				var language = new SettingsHelper().Locale;

				// default for a long? is null, so the event carries no company id.
				await TrackEventAsync(default, AnalyticKeys.Version,
				                      new Dictionary<string, object>
				                      {
					                      { "dot_net_raw_version", dotNetRawVersion },
					                      { "dot_net_pretty_version", dotNetPrettyVersion },
					                      { "revit_version", version },
					                      { "language", language }
				                      })
					.ConfigureAwait(false);

				// TrackEventAsync catches its own exceptions and ignores wasSuccess in its return.
				// So the flag is set even when the send failed, and the event is not tried again.
				IsStartupAnalyticsReported = true;
			}
			catch (Exception e)
			{
				BugsnagHelper.Error(e);
			}
		}

		[SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Local")]
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		private async Task TrackEventAsync(long? companyId, string key, Dictionary<string, object> properties = null)
		{
			try
			{
				var analyticsMediator = new AnalyticsMediator();
				var wasSuccess = await analyticsMediator.TrackEventAsync(companyId, key, properties)
				                                        .ConfigureAwait(false);

				// string.Join over a dictionary prints each KeyValuePair as "[key, value]", for
				// example "[revit_version, X] [language, Y]".
				var props = properties == null ? string.Empty : string.Join(" ", properties);
				var message = $"{nameof(ReportStartupAnalyticsAsync)} {key} {props} success: {wasSuccess}";
				LogHelper.Log.Information(message);
			}
			catch (Exception e)
			{
				LogHelper.Log.Error("Error reporting analytic " + key, e);
				BugsnagHelper.Error(e);
			}
		}
	}
}

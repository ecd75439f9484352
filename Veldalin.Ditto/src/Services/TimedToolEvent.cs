/*
 * Measures how long an operation takes and stores the result as an analytics row when disposed.
 * The constructor starts a stopwatch and copies the given name/value pairs, AddProperty adds more
 * while the operation runs, and Dispose stops the clock, adds the elapsed milliseconds and inserts
 * the row into the same repository that AnalyticsService sends from in bulk.
 */
using Veldalin.DB.Repositories;
using Veldalin.Ditto.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Veldalin.Ditto.Services
{
    public interface ITimedEvent : IDisposable
    {
        void AddProperty(string name, object value);
    }

    public class TimedToolEvent:ITimedEvent, IDisposable
    {
        private readonly long _companyId;
        private readonly long _projectId;
        private readonly string _eventName;
        private readonly IDictionary<string, object> _properties;
        private readonly Stopwatch _stopWatch;
        private readonly IExtractAnalyticRepository _extractsAnalyticRepository;

        public TimedToolEvent(
            IExtractAnalyticRepository extractsAnalyticRepository,
            long companyId,
            long projectId,
            string eventName,
            params (string name, object value)[] properties)
        {
            _extractsAnalyticRepository = extractsAnalyticRepository;
            _companyId = companyId;
            _projectId = projectId;
            _eventName = eventName;
            // Duplicate names make ToDictionary throw, so each property name must be unique.
            _properties = properties.ToDictionary(tup => tup.name, tup => tup.value);

            _stopWatch = new Stopwatch();
            _stopWatch.Start();
        }

        public void Dispose()
        {
            var dict = new Dictionary<string, object>();

            try
            {
                _stopWatch.Stop();

                foreach (var property in _properties)
                {
                    dict.Add(property.Key, property.Value);
                }
                var elapsedTimeMs = (int)_stopWatch.Elapsed.TotalMilliseconds;
                // Truncated to whole milliseconds, so 1234.9 ms is stored as 1234; a caller
                // property already named Elapsed time makes this Add throw, and the event is then
                // only reported to Bugsnag and not stored.
                dict.Add("Elapsed time", elapsedTimeMs);

                _ReportBatchAnalytic(_eventName, dict, _companyId, _projectId);
            }
            catch (Exception ex)
            {
                // Errors are reported, never thrown, so an exception already leaving a using block
                // is not replaced by one from Dispose.
                BugsnagHelper.Error(ex);
            }
        }
        public void _ReportBatchAnalytic(
            string key,
            IReadOnlyDictionary<string, object> properties,
            long companyId,
            long projectId)
        {
            try
            {
                // Stamped with the app and OS versions and the UTC time of disposal, not of start.
                _extractsAnalyticRepository.Insert(key, properties, companyId, projectId, AppInfoHelper.GetApplicationVersion(), AppInfoHelper.GetOsVersion(), DateTimeOffset.UtcNow);
            }
            catch(Exception ex)
            {
                BugsnagHelper.Error(ex);
            }
        }

        public void AddProperty(string name, object value)
        {
            // Throws on a name already present; values added after Dispose are never stored.
            _properties.Add(name, value);
        }
    }
}

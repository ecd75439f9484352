/*
 * Sends usage analytics to the Veldalin API in two ways: TrackEventAsync posts one event at once,
 * while timed events from TimeAndTrackEvent are stored as rows in the extract-analytic repository
 * and sent later in bulk. The bulk send runs every five minutes from a timer started in the
 * constructor, or on demand through SendBulkAnalytics, and a one-slot semaphore lets at most one
 * run go at a time. Each run reads rows in batches, groups each batch by company, sends one bulk
 * request per company, and deletes the batch only after every request for it succeeded. Send
 * failures are swallowed so analytics never interrupts the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

using Veldalin.Api;
using Veldalin.Api.Models;
using Veldalin.DB.Repositories;
using Veldalin.DB.Models;

namespace Veldalin.Ditto.Services
{
    public class AnalyticsService
    {
        /// <summary>
        /// Caps how many batches one run reads: with BatchSize 100 that is at most 50 × 100 = 5000
        /// rows per run.
        /// </summary>
        private const int MaxBulkEventsCount = 50;
        private const int MsBetweenBatchSend = 500;
        private const int BatchSize = 100;

        private readonly IVeldalinClient _client;
        private readonly IExtractAnalyticRepository _extractsAnalyticRepository;
        private readonly SemaphoreSlim _sendAnalyticsSemaphore = new SemaphoreSlim(1, 1);

        public AnalyticsService(IVeldalinClient client, IExtractAnalyticRepository extractsAnalyticRepository)
        {
            _client = client;
            _extractsAnalyticRepository = extractsAnalyticRepository;

            // The first tick fires five minutes after construction, so anything sooner has to go
            // through SendBulkAnalytics.
            Observable
               .Interval(TimeSpan.FromMinutes(5))
               .Subscribe(_ => _OnTimerElapsedAsync());
        }

        public async Task TrackEventAsync(
            long selectedCompanyId,
            long selectedProjectId,
            string eventName,
            object properties = null)
        {
            // Any failure from the API call is swallowed, so awaiting this never throws for a send
            // error.
            try
            {
                await _client.Analytics.CreateAsync(
                    selectedCompanyId,
                    selectedProjectId,
                    eventName,
                    properties);
            }
            catch
            {
                // even if there is an error
                // but we don't want analytics to fail the app
            }
        }

        /// <summary>
        /// Sends nothing itself: the returned event writes a repository row when disposed, and a
        /// later bulk run uploads it.
        /// </summary>
        public ITimedEvent TimeAndTrackEvent(
            long companyId,
            long projectId,
            string eventName,
            params (string name, object value)[] properties)
            => new TimedToolEvent(_extractsAnalyticRepository, companyId, projectId, eventName, properties);

        /// <summary>
        /// Starts a bulk run and returns without waiting for it; if a run is already in progress,
        /// this one ends at once.
        /// </summary>
        public void SendBulkAnalytics() => _OnTimerElapsedAsync();

        private async void _OnTimerElapsedAsync()
        {
            // A zero timeout makes this a non-blocking try that returns false at once when another
            // run holds the slot; the return sits before the try, so Release is only reached after
            // a successful acquire.
            if (!await _sendAnalyticsSemaphore.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                return;
            }

            try
            {
                int count = 0;
                while (count < MaxBulkEventsCount)
                {
                    var analytics = _extractsAnalyticRepository.GetExtractAnalytics(BatchSize).ToList();
                    // An empty batch means nothing is left to send, which ends the run before the
                    // cap.
                    if (!analytics.Any())
                        return;

                    try
                    {
                        // Example: a batch of 100 rows spanning companies 1 and 2 becomes two bulk
                        // objects, so two API calls, each followed by a 500 ms pause.
                        var bulkAnalyticObjects = analytics.GroupBy(a => a.CompanyId).Select(group => _CreateApiAnalyticObject(group.Key, group));
                        foreach (var bulkAnalyticObject in bulkAnalyticObjects)
                        {
                            await _client.Analytics.CreateBulkAnalyticsAsync(bulkAnalyticObject);
                            // prevent rate limit in case EMS is overloaded - 100 analytics every 0.5 seconds
                            await Task.Delay(TimeSpan.FromMilliseconds(MsBetweenBatchSend)).ConfigureAwait(false);
                        }

                        // Reached only when every company's request succeeded; if any call throws,
                        // no row of this batch is deleted, including rows whose company was
                        // already sent.
                        _extractsAnalyticRepository.Delete(analytics.Select(a => a.Id).ToList());
                    }
                    catch {
                        // do not show errors if failed to send analytics.
                    }

                    // Counts failed batches too, so repeated send failures still stop the loop
                    // after MaxBulkEventsCount iterations.
                    count++;
                }
            }
            finally
            {
                _sendAnalyticsSemaphore.Release();
            }
        }

        /// <summary>
        /// Builds the request body for one company; the key is nullable because rows are grouped by
        /// their CompanyId, and ToArray fixes the event list before the request is sent.
        /// </summary>
        private BulkAnalyticObject _CreateApiAnalyticObject(long? companyId, IEnumerable<ExtractAnalytic> analytics)
            => new BulkAnalyticObject()
            {
                CompanyId = companyId,
                AnalyticEvents = analytics.Select(
                    analytic =>
                        new AnalyticEvent
                        {
                            Key = analytic.Key,
                            Properties = analytic.PropertiesDictionary,
                            ProjectId = analytic.ProjectId,
                            AppVersion = analytic.AppVersion,
                            OsVersion = analytic.OSVersion,
                            Timestamp = analytic.Timestamp
                        }).ToArray(),
            };
    }
}

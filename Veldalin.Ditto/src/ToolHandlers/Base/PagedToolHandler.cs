/*
 * Runs the same paged retrieval as the extract handler for tools whose pages hold typed models.
 * ExecuteAsync builds the output folder and wraps _GetToolModelAsync in an analytics event. Each
 * pass of the loop waits on the API gatekeeper, fetches a page through GetPagedToolModelAsync,
 * times it, stores the rate limit, passes each model to the derived InsertExtract and reports
 * progress. Derived classes supply the page fetch, the per-model insert and the user-visible error
 * text.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Veldalin.Api;
using Veldalin.Ditto.Exceptions;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ViewModels.Tools.Base;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers.Base
{
    public abstract class PagedToolHandler<TViewModel, TModel> : BaseToolHandler<TViewModel> where TViewModel : BaseToolVm
                                                                                             where TModel : class
    {
        private const int DEFAULT_PAGE_SIZE    = 250;
        private const int WARNING_TIME_LIMIT_SECONDS = 30;

        private readonly AnalyticsService   _analyticsService;
        private readonly LaunchDarklyService _launchDarklyService;

        protected PagedToolHandler(IVeldalinClient client, AnalyticsService analyticsService, IErrorLogger errorLogger,
            LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper) : base(client, errorLogger, extractsRepository, apiGatekeeper)
        {
            _analyticsService = analyticsService;
            _launchDarklyService = launchDarklyService;
        }

        /// <summary>
        /// This text is shown to the user through ErrorLogger when the paging run fails; derived
        /// classes choose the wording.
        /// </summary>
        protected abstract string UserVisibleError { get; }

        protected virtual string AdditionalDirectoryLevel => null;

        /// <summary>
        /// The number of entities returned per API request
        /// </summary>
        protected virtual int PageSize => DEFAULT_PAGE_SIZE;
        /// <summary>
        /// The amount of time (in seconds) we can reasonably wait
        /// for an API response.  Within this value, a retry operation
        /// might be attempted if there's a failure.
        /// </summary>
        protected virtual TimeSpan WarningTimeLimit => TimeSpan.FromSeconds(WARNING_TIME_LIMIT_SECONDS);

        public override async Task ExecuteAsync(
            TViewModel toolVm,
            long extractRequestId,
            string outputDirectory,
            long companyId,
            long projectId,
            CancellationToken cancellationToken,
            IProgress<PagedProgress> progress)
        {
            // An unselected tool returns at once, with no logging, event or progress.
            if (!toolVm.IsSelected)
            {
                return;
            }

            // The path is outputDirectory, then ToolDirectory, then AdditionalDirectoryLevel when
            // that is neither null nor whitespace.
            var toolDirectory = string.IsNullOrWhiteSpace(AdditionalDirectoryLevel)
                ? Path2.Combine(outputDirectory, toolVm.ToolDirectory)
                : Path2.Combine(outputDirectory, toolVm.ToolDirectory, AdditionalDirectoryLevel);

            try
            {
                // Cancellation is checked before the analytics event is created, so a run that is
                // already cancelled never starts the event.
                cancellationToken.ThrowIfCancellationRequested();
                using (var ev = _analyticsService.TimeAndTrackEvent(
                    companyId,
                    projectId,
                    "ux.windows.ditto.ecrion_template.retrieved",
                    ("tool_name", toolVm.Name),
                    ("tool_handler", GetType().Name),
                    ("Extract_Request_Id", extractRequestId)))
                {
                    var numTotal = await _GetToolModelAsync(
                        toolVm,
                        extractRequestId,
                        companyId,
                        projectId,
                        toolDirectory,
                        progress,
                        cancellationToken);

                    // The count is added only when paging completes; a failure leaves the event
                    // without an entity count.
                    ev.AddProperty("num_entities", numTotal);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes to the caller without being logged, unlike other failures.
                throw;
            }
            catch (Exception e)
            {
                // Other failures are logged with the derived class's message and reported, then
                // swallowed, so the caller does not see the exception.
                await ErrorLogger.LogError(UserVisibleError, toolVm.Name);

                BugsnagHelper.Error(e,
                    ("Method", "PagedToolHandler.ExecuteAsync (_GetToolModelAsync)"),
                    ("Message", e.Message),
                    ("Inner Exception", e.InnerException?.Message ?? string.Empty),
                    ("User Visible Error", UserVisibleError),
                    ("Tool", toolVm.Name));
            }
        }


        /// <summary>
        /// Hands each model on the page to InsertExtract in order. A failure other than
        /// cancellation is logged, reported and rethrown, which stops the rest of the page and the
        /// paging loop; ExecuteAsync then logs UserVisibleError as well.
        /// </summary>
        private async Task _EnqueueToolPageAsync(
            TViewModel toolVm,
            long extractRequestId,
            long companyId,
            long projectId,
            string toolDirectory,
            ResultPage<TModel> listPage,
            CancellationToken cancellationToken)
        {
            // A null or empty page queues nothing; the caller counts it as zero.
            if (listPage?.Data == null || listPage.Data.Count == 0)
            {
                return;
            }

            foreach (var toolModel in listPage.Data)
            {
                try
                {
                    // Cancellation is checked before each model, so a cancel takes effect between
                    // inserts rather than after the whole page.
                    cancellationToken.ThrowIfCancellationRequested();
                    InsertExtract(toolVm, toolModel, extractRequestId, companyId, projectId, toolDirectory);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    var userVisibleError = Resources.ErrorHandlingTemplateFormat(toolVm.Name);
                    await ErrorLogger.LogError(userVisibleError, toolVm.Name);

                    BugsnagHelper.Error(e,
                        ("Method", "PagedToolHandler.ExecuteAsync (handling template)"),
                        ("User Visible Error", userVisibleError),
                        ("Tool", toolVm.Name)
                        );
                    throw;
                }
            }
        }

        /// <summary>
        /// Fetches one page of models for the project, with pages numbered from 1. The page also
        /// carries the total record count and the rate-limit data that the loop uses.
        /// </summary>
        protected abstract Task<ResultPage<TModel>> GetPagedToolModelAsync(
            TViewModel toolVm, 
            long projectId, 
            int pageNumber, 
            CancellationToken cancellationToken);

        /// <summary>
        /// Called once per model with the tool's output directory; unlike the extract handler, no
        /// duplicate folder resolution happens here.
        /// </summary>
        protected abstract void InsertExtract(
            TViewModel toolVm, 
            TModel    toolModel, 
            long      extractRequestId, 
            long      companyId,
            long      projectId,
            string    toolDirectory);

        /// <summary>
        /// Returns the number of models actually received. The loop stops once page number times
        /// PageSize reaches TotalRecords, even if some pages came back short.
        /// </summary>
        private async Task<int> _GetToolModelAsync(
            TViewModel toolVm,
            long extractRequestId,
            long companyId,
            long projectId,
            string toolDirectory,
            IProgress<PagedProgress> progress,
            CancellationToken cancellationToken)
        {
            var apiStopwatch = new Stopwatch();
            var timeEstimate = new TimeEstimate(20);

            var pageNumber      = 0;
            var totalRecordCount = 0;
            ResultPage<TModel> result;
            bool hasAdditionalPages;

            do
            {
                // ConfigureAwait(false) lets the rest of the loop continue off the caller's
                // context after the gatekeeper wait.
                await ApiGatekeeper.WaitForApiAccess()
                                   .ConfigureAwait(continueOnCapturedContext: false); // Wait until we can access the API
                cancellationToken.ThrowIfCancellationRequested();
                pageNumber++;

                apiStopwatch.Restart();
                result = await GetPagedToolModelAsync(toolVm, projectId, pageNumber, cancellationToken);
                apiStopwatch.Stop();

                // A slow page only raises a warning; its data is still processed.
                _CheckApiTime(apiStopwatch, toolVm, pageNumber, result.TotalRecords);
                ApiGatekeeper.StoreCurrentRateLimit(result.RateLimitRemaining, result.RateLimitResetTime);
                timeEstimate.AddTime(apiStopwatch.Elapsed);

                await _EnqueueToolPageAsync(toolVm, extractRequestId, companyId, projectId, toolDirectory, result,
                    cancellationToken);

                // Example with PageSize 250 and TotalRecords 251: page 1 reports 250 and leaves 1,
                // then page 2 reports 500 and leaves -249, so two pages are fetched.
                var numExtracted = _ReportProgress(progress, timeEstimate, pageNumber, result.TotalRecords);

                totalRecordCount += result.Data?.Count ?? 0;
                hasAdditionalPages = (result.TotalRecords - numExtracted) > 0;
            } while (hasAdditionalPages);

            // A difference between the models received and the last page's TotalRecords is
            // reported but does not change the returned count.
            if (totalRecordCount != result.TotalRecords)
            {
                var toolHandlerException = new ToolHandlerException($"Tool {toolVm.Name} - Api did not return the expected records");
                var methodName = "PagedToolHandler._GetToolModelAsync";
                var toolHandler = GetType().Name;

                BugsnagHelper.Error(toolHandlerException, ("Method", methodName),
                    ("tool_handler", toolHandler),
                    ("extracted_items", totalRecordCount.ToString()),
                    ("total_records", result.TotalRecords.ToString()));
            }
            return totalRecordCount;
        }

        private int _ReportProgress(
            IProgress<PagedProgress> progress,
            TimeEstimate             timeEstimate,
            int                      pageNumber,
            int                      totalRecords)
        {
            // Counts whole pages, so the result is PageSize times pageNumber even when the last
            // page is partial.
            var numRetrieved = pageNumber * PageSize;
            // Ceiling of totalRecords divided by PageSize: 251 at 250 per page gives 1 with
            // remainder 1, so 2 pages, and the time estimate is asked only for pages still to
            // come.
            int numPages = Math.DivRem(totalRecords, PageSize, out var remainder);
            if(remainder > 0)
                numPages++;

            var estimatedTimeRemaining = timeEstimate.GetEstimate(numPages - pageNumber);
            progress.Report(new PagedProgress(numRetrieved, totalRecords, estimatedTimeRemaining));

            return numRetrieved;
        }

        /// <summary>
        /// Warns through Bugsnag when the last request took longer than WarningTimeLimit; nothing
        /// is retried or aborted.
        /// </summary>
        private void _CheckApiTime(Stopwatch apiStopwatch, TViewModel toolVm, int pageNumber, int totalRecords)
        {
            var warningTimeLimit = WarningTimeLimit;
            var elapsedTime = apiStopwatch.Elapsed;
            if (elapsedTime > warningTimeLimit)
            {
                var apiExceededException = new ApiTimeExceededException(warningTimeLimit, elapsedTime);
                BugsnagHelper.Warning(apiExceededException,
                    ("tool_vm", toolVm.Name),
                    ("tool_handler", GetType().Name),
                    ("api_time", elapsedTime.ToString()),
                    ("page_number", pageNumber.ToString()),
                    ("total_records", totalRecords.ToString()));
            }
        }
    }
}

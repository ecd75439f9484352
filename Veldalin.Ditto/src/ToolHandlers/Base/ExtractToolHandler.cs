/*
 * Pages through a tool's extracts from the API and records each one in the extracts repository.
 * ExecuteAsync builds the tool's output folder and calls GetExtractsModelAsync. Each pass of its
 * loop waits on the API gatekeeper, fetches a page through the derived class, times the call,
 * stores the returned rate limit, enqueues the page and reports progress. EnqueueExtractPageAsync
 * inserts one row per extract under a folder name made unique by _ResolveDuplicates, plus one row
 * per attachment when the attachment option is selected. The set of used folder names is a field,
 * so names stay unique across pages and across runs of the same handler instance.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Veldalin.Ditto.Exceptions;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ViewModels.Tools.Base;
using Veldalin.Api;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Models;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Models;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers.Base
{
    public abstract class ExtractToolHandler<T> : BaseToolHandler<T>
        where T : BaseAttachmentToolVm
    {
        protected readonly AttachmentExtractor _attachmentExtractor;
        private readonly AnalyticsService   _analyticsService;
        private readonly LaunchDarklyService _launchDarklyService;

        // Used for noting the directories that have been created already.
        private readonly HashSet<string> _directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


        public ExtractToolHandler(
            IVeldalinClient client,
            IErrorLogger errorLogger,
            AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService,
            LaunchDarklyService launchDarklyService,
            IExtractsRepository extractsRepository,
            IApiGatekeeper apiGatekeeper) : base(client, errorLogger, extractsRepository, apiGatekeeper)
        {
            _attachmentExtractor = attachmentExtractor;
            _analyticsService = analyticsService;
            _launchDarklyService = launchDarklyService;
        }

        /// <summary>
        /// The number of entities returned per API request
        /// </summary>
        protected virtual int PageSize => 250;
        /// <summary>
        /// The amount of time (in seconds) we can reasonably wait
        /// for an API response.  Within this value, a retry operation
        /// might be attempted if there's a failure.
        /// </summary>
        protected virtual TimeSpan WarningTimeLimit => TimeSpan.FromSeconds(30);


        /// <summary>
        /// Each extract is inserted before its attachments because the returned row is what the
        /// attachment extractor works from. Any failure other than cancellation is logged, reported
        /// and rethrown, which ends processing of the rest of this page and of all later pages.
        /// </summary>
        protected virtual async Task EnqueueExtractPageAsync(
            T          toolVm,
            long       extractRequestId,
            long       companyId,
            long       projectId,
            string     outDirectory,
            ResultPage resultPage,
            CancellationToken token)
        {
            // A page with no extracts queues nothing; the caller counts it as zero extracts.
            if (resultPage?.Data?.XmlExtracts == null || resultPage.Data.XmlExtracts.Length == 0)
                return;

            var page = resultPage.Data;
            var numExtracts = page.XmlExtracts.Length;
            for (var i = 0; i < numExtracts; ++i)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    var extract     = page.XmlExtracts[i];
                    // The name is trimmed before it becomes a folder name, so " Report " and
                    // "Report" map to the same folder.
                    var extractName = extract.Name.Trim();

                    // Example: two extracts named "Report" in outDirectory D get the folders
                    // D\Report and D\Report_(1).
                    var outputDirectory = _ResolveDuplicates($@"{outDirectory}\{extractName}");
                    var templateInfo    = ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId, extract.Id, page.PdfTemplate.Url, extractName, outputDirectory, extract.Xml, page.PdfTemplate.Uuid, page.PdfTemplate.Name);
                    // Skips only the attachment step; the extract row has already been inserted.
                    if (toolVm.AttachmentOptionVm.IsSelected == false)
                        continue;

                    var attachmentPaths = await _attachmentExtractor.NewExtractAttachments(templateInfo, toolVm.ToolEngineName)
                                      ;
                    foreach (var attachment in attachmentPaths)
                    {
                        // Each attachment gets its own row under the same request, tool, company
                        // and project ids as its extract.
                        ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId,attachment.Url, attachment.FileName, attachment.OutputDirectory);
                    }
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
                        ("Method", "ExtractToolHandler.ExecuteAsync (handling template)"),
                        ("User Visible Error", userVisibleError),
                        ("Tool", toolVm.Name)
                        );
                    // The rethrown exception reaches ExecuteAsync's general handler, which logs a
                    // second, broader message and does not rethrow.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the number of items actually received across all pages, while the loop's stop
        /// condition uses page count times PageSize rather than this count.
        /// </summary>
        protected virtual async Task<int> GetExtractsModelAsync(
            T                        toolVm,
            long                     extractRequestId,
            long                     companyId,
            long                     projectId,
            string                   outDirectory,
            CancellationToken        cancellationToken,
            IProgress<PagedProgress> progress)
        {
            var apiStopwatch      = new Stopwatch();
            var timeEstimate      = new TimeEstimate(20);

            var pageNumber       = 0;
            var totalRecordCount = 0;
            ResultPage           result;
            bool hasAdditionalPages;

            do
            {
                // Every page waits for the gatekeeper first. ConfigureAwait(false) means the rest
                // of the loop may run off the caller's context.
                await ApiGatekeeper.WaitForApiAccess().ConfigureAwait(continueOnCapturedContext: false); // Wait until we can access the API
                cancellationToken.ThrowIfCancellationRequested();
                // Page numbers start at 1, so the first request asks for page 1.
                pageNumber++;

                apiStopwatch.Restart();
                result = await GetPagedExtractsModelAsync(toolVm, projectId, pageNumber, cancellationToken);
                apiStopwatch.Stop();

                // A slow response only produces a warning; the page is still used.
                _CheckApiTime(apiStopwatch, toolVm, pageNumber, result.TotalRecords);
                ApiGatekeeper.StoreCurrentRateLimit(result.RateLimitRemaining, result.RateLimitResetTime);
                timeEstimate.AddTime(apiStopwatch.Elapsed);

                await EnqueueExtractPageAsync(
                    toolVm:           toolVm, 
                    extractRequestId: extractRequestId, 
                    companyId:        companyId,
                    projectId:        projectId, 
                    outDirectory:     outDirectory, 
                    resultPage:       result, 
                    token:            cancellationToken);

                var numExtracted = _ReportProgress(progress, timeEstimate, pageNumber, result.TotalRecords);

                totalRecordCount += result.Data?.XmlExtracts?.Length ?? 0;
                // Example with PageSize 250 and TotalRecords 600: after pages 1, 2 and 3 the
                // reported counts are 250, 500 and 750, leaving 350, 100 and -150, so exactly
                // three pages are fetched. With TotalRecords 0, a single page is fetched.
                hasAdditionalPages = (result.TotalRecords - numExtracted) > 0;
            } while (hasAdditionalPages);

            // A mismatch is only reported; the count actually received is still returned.
            if (totalRecordCount != result.TotalRecords)
            {
                var toolHandlerException = new ToolHandlerException($"Tool {toolVm.Name} - Api did not return the expected records");
                var methodName = "ExtractToolHandler.GetExtractsModelAsync";
                var toolHandler = GetType().Name;

                BugsnagHelper.Error(toolHandlerException, ("Method", methodName),
                    ("tool_handler", toolHandler),
                    ("extracted_items", totalRecordCount.ToString()),
                    ("total_records", result.TotalRecords.ToString()));
            }
            return totalRecordCount;
        }

        /// <summary>
        /// Null or whitespace means no extra folder level is added under the tool directory.
        /// </summary>
        protected virtual string          AdditionalDirectoryLevel => null;
        public override async Task ExecuteAsync(
            T                        toolVm,
            long                     extractRequestId,
            string                   outputDirectory,
            long                     companyId,
            long                     projectId,
            CancellationToken        cancellationToken,
            IProgress<PagedProgress> progress)
        {
            // An unselected tool does nothing and reports no progress.
            if (!toolVm.IsSelected)
            {
                return;
            }
            var toolDirectory = string.IsNullOrWhiteSpace(AdditionalDirectoryLevel)
                 ? Path2.Combine(outputDirectory, toolVm.ToolDirectory)
                 : Path2.Combine(outputDirectory, toolVm.ToolDirectory, AdditionalDirectoryLevel);

            try
            {
                // The analytics event's scope covers the whole paging run; num_entities is added
                // only when paging finishes without an exception.
                using (var ev = _analyticsService.TimeAndTrackEvent(
                    companyId,
                    projectId,
                    "ux.windows.ditto.ecrion_template.retrieved", 
                    ("tool_name",         toolVm.Name),
                    ("tool_handler",      GetType().Name),
                    ("Extract_Request_Id", extractRequestId)))
                {
                    var numTotal = await 
                        GetExtractsModelAsync(
                            toolVm:           toolVm, 
                            extractRequestId: extractRequestId, 
                            companyId:        companyId,
                            projectId:        projectId,
                            outDirectory:     toolDirectory, 
                            cancellationToken: cancellationToken,
                            progress:         progress)
                            ;
                    ev.AddProperty("num_entities", numTotal);
                }
            }
            catch (ExtractToolNotAvailableException)
            {
                // A tool reported as not available ends quietly, with no log entry.
                return;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Other failures are logged and reported but not rethrown, so the exception does
                // not reach the caller.
                var userVisibleError = Resources.ErrorObtainingTemplates2;
                await ErrorLogger.LogError(userVisibleError, toolVm.Name);

                BugsnagHelper.Error(e,
                    ("Method", "ExtractToolHandler.ExecuteAsync (GetExtractsModelAsync)"),
                    ("User Visible Error", userVisibleError),
                    ("Tool", toolVm.Name)
                    );
            }
        }

        /// <summary>
        /// Derived handlers fetch one page of the tool's extracts for a project, with pages
        /// numbered from 1.
        /// </summary>
        protected abstract Task<ResultPage> GetPagedExtractsModelAsync(
            T toolVm, 
            long projectId, 
            int pageNumber, 
            CancellationToken token);

        private int _ReportProgress(
            IProgress<PagedProgress> progress,
            TimeEstimate             timeEstimate,
            int                      pageNumber,
            int                      totalRecords)
        {
            // numRetrieved is the number of pages fetched times PageSize, so it can exceed the
            // total on the last page, for example 750 of 600.
            var numRetrieved = pageNumber * PageSize;
            // Ceiling division: 600 records at 250 per page gives 2 with remainder 100, so 3
            // pages, and after page 1 the estimate covers the 2 pages left.
            int numPages = Math.DivRem(totalRecords, PageSize, out var remainder);
            if(remainder > 0)
                numPages++;

            var estimatedTimeRemaining = timeEstimate.GetEstimate(numPages - pageNumber);
            progress.Report(new PagedProgress(numRetrieved, totalRecords, estimatedTimeRemaining));

            return numRetrieved;
        }

        /// <summary>
        /// Compares the elapsed time of the last request with WarningTimeLimit and sends a warning
        /// only when the limit is exceeded.
        /// </summary>
        private void _CheckApiTime(Stopwatch apiStopwatch, T toolVm, int pageNumber, int totalRecords)
        {
            var warningTimeLimit = WarningTimeLimit;
            var elapsedTime      = apiStopwatch.Elapsed;
            if (elapsedTime > warningTimeLimit)
            {
                var apiExceededException = new ApiTimeExceededException(warningTimeLimit, elapsedTime);
                BugsnagHelper.Warning(apiExceededException,
                    ("tool_vm",      toolVm.Name),
                    ("tool_handler", GetType().Name),
                    ("api_time",     elapsedTime.ToString()),
                    ("page_number",  pageNumber.ToString()),
                    ("page_size",    PageSize.ToString()),
                    ("total_records", totalRecords.ToString()));
            }
        }

        /// <summary>
        /// Resolves duplicate output directories (case insensitive) by appending _(x) to the end
        /// where x is a number. This behavior matches Veldalin's files and folders system.
        /// </summary>
        /// <param name="directoryName"></param>
        /// <returns>The output directory, resolved to a unique name</returns>
        protected string _ResolveDuplicates(string directoryName)
        {
            // Suffixes are always added to the original name, so if D\A and D\A_(1) are taken the
            // result is D\A_(2), never D\A_(1)_(1).
            int duplicateCount = 0;
            string outDirectory = directoryName;

            // The set compares names ignoring case, so "Report" and "report" collide and the
            // second one gets a suffix.
            while (_directories.Contains(outDirectory)) {
                outDirectory = directoryName + $"_({++duplicateCount})";

                // The count is checked after each candidate is built, so suffixes up to _(300) are
                // tried and the 301st collision throws.
                if(duplicateCount > 300)
                    throw new VeldalinException("Error resolving duplicate folder names", HttpStatusCode.ExpectationFailed);
            }

            // Recording the chosen name makes every later call treat it as taken.
            _directories.Add(outDirectory);
            return outDirectory;
        }

    }
}

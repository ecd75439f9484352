/*
 * Extracts project specifications by walking each specification division and paging through its
 * section revisions 1000 at a time. Each revision with a URL becomes one extract row, placed under
 * a directory built from the division and revision descriptions. A failure inside one division is
 * logged and the walk moves to the next division. A failure elsewhere is logged and ends the
 * tool's run quietly. Cancellation escapes both catch filters and propagates to the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Wrappers;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers
{
    public class SpecificationsToolHandler : BaseToolHandler<SpecificationsVm>
    {
        private readonly AnalyticsService _analyticsService;
        /// <summary>
        /// This page size is used both for each revision request and for the loop's
        /// remaining-records test.
        /// </summary>
        private const int DEFAULT_PAGE_SIZE = 1000;

        public SpecificationsToolHandler(IVeldalinClient client, AnalyticsService analyticsService, IErrorLogger errorLogger, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper) :
            base(client, errorLogger, extractsRepository, apiGatekeeper)
        {
            _analyticsService = analyticsService;
        }

        public override async Task ExecuteAsync(SpecificationsVm toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId,
            CancellationToken cancellationToken, IProgress<PagedProgress> progress)
        {
            // Handlers for unselected tools return without calling the API or touching the
            // repository.
            if (!toolVm.IsSelected)
            {
                return;
            }

            var toolDirectory = $"{outputDirectory}\\{toolVm.ToolDirectory}";

            try
            {
                // Cancellation is checked before any API call is made.
                GlobalCancellation.Token.ThrowIfCancellationRequested();

                using (var requestEvent = _analyticsService.TimeAndTrackEvent(companyId, projectId,
                    "ux.windows.ditto.ecrion_template.retrieved",
                    ("tool_name", toolVm.Name), ("tool_handler", GetType().Name), ("Extract_Request_Id", extractRequestId)))
                {
                    // The division list is fetched without ApiGatekeeper, and a failure here
                    // reaches the outer catch, so no division is processed.
                    var specSectionDivisions = (await VeldalinClient.SpecificationDivisions.ListAsync(projectId).ConfigureAwait(false)).ResponseObject;
                    foreach (var division in specSectionDivisions)
                    {
                        GlobalCancellation.Token.ThrowIfCancellationRequested();

                        // For example, division number 03 described as "Concrete" gives the folder
                        // "03-Concrete" under the tool directory.
                        var divisionDirectory = $"{toolDirectory}\\{_ToPathSegment($"{division.Number}-{division.Description}")}";

                        var specSectionRevisions = (await VeldalinClient.SpecificationSectionRevisions.ListAsync(projectId, division.Id).ConfigureAwait(false))
                            .ResponseObject;
                        try
                        {
                            // iteration is the 1-based page number and is incremented before each
                            // request.
                            var iteration = 0;
                            int totalRecords;

                            // The loop repeats while records remain beyond the pages already
                            // fetched. With 2500 records, it makes requests for pages 1, 2 and 3
                            // and then stops, since 2500 - 3000 is not positive. With 0 records,
                            // it makes one request.
                            do
                            {
                                iteration++;
                                var specResult = await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.SpecificationSectionRevisions.ListAsync(projectId, 
                                    division.Id, iteration, DEFAULT_PAGE_SIZE)).ConfigureAwait(false);

                                specSectionRevisions = specResult.ResponseObject;
                                // totalRecords is refreshed from every page response, so the stop
                                // test uses the latest total reported.
                                totalRecords = specResult.TotalRecords;

                                foreach (var specSectionRevision in specSectionRevisions)
                                {
                                    GlobalCancellation.Token.ThrowIfCancellationRequested();

                                    var subDivisionDirectory = $"{divisionDirectory}\\{_ToPathSegment(specSectionRevision.Description)}";
                                    // For example, description "Formwork" at revision 2 gives
                                    // "Formwork_Rev_2.pdf" inside the "...\03-Concrete\Formwork"
                                    // folder.
                                    var filenameNoExtension = _ToPathSegment($"{specSectionRevision.Description}_Rev_{specSectionRevision.Revision}.pdf");

                                    // A revision without a URL gets only an info log entry, not an
                                    // extract row.
                                    if (string.IsNullOrWhiteSpace(specSectionRevision.Url))
                                    {
                                        ErrorLogger.LogInfo($"{toolVm.Name} - No attachment to download to {subDivisionDirectory}\\{filenameNoExtension}");
                                    }
                                    else
                                    {
                                        ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId,
                                            specSectionRevision.Url, filenameNoExtension, subDivisionDirectory);
                                    }
                                }
                            } while (totalRecords - iteration * DEFAULT_PAGE_SIZE > 0);
                        }
                        catch (Exception apiException) when (!(apiException is OperationCanceledException))
                        {
                            // The when filter above lets cancellation pass through. Any other
                            // failure in this division is logged, and continue moves on to the
                            // next division.
                            var userVisibleError = Resources.ErrorProcessingSpecifications;
                            await ErrorLogger.LogError(userVisibleError, toolVm.Name);
                            BugsnagHelper.Error(apiException, ("Method", "SpecificationsToolHandler.ExecuteAsync"), ("Tool", toolVm.Name),
                                ("User Visible Error", userVisibleError));
                            continue;
                        }
                    }

                    // The entity count comes from the repository rows for this request and tool
                    // type, across all divisions processed.
                    requestEvent.AddProperty("num_entities", ExtractsRepository.GetToolItemCount(extractRequestId, toolVm.ToolTypeId));
                }
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                // Failures outside the per-division block are logged under the same user-visible
                // message and swallowed, so ExecuteAsync completes normally.
                var userVisibleError = Resources.ErrorProcessingSpecifications;
                await ErrorLogger.LogError(userVisibleError, toolVm.Name);
                BugsnagHelper.Error(e, ("Method", "SpecificationsToolHandler.ExecuteAsync"), ("Tool", toolVm.Name), ("User Visible Error", userVisibleError));
            }
        }

        /// <summary>
        /// Each invalid file-name character becomes "_". A result made only of dots and whitespace
        /// has its dots replaced, so ".." gives "__". A null or empty name is returned unchanged.
        /// </summary>
        private static string _ToPathSegment(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var segment = string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
            return segment.Trim().Trim('.').Length == 0 && segment.Contains(".") ? segment.Replace('.', '_') : segment;
        }
    }
}

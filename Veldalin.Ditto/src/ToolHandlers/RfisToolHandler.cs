/*
 * Fetches RFI extracts for a project in pages of 100 and wraps each API response in a ResultPage
 * for the inherited ExtractToolHandler workflow.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Wrappers;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers
{
    public class RfisToolHandler : ExtractToolHandler<RfisVm>
    {
        public RfisToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        /// <summary>
        /// RFIs are fetched 100 per page instead of with the inherited default.
        /// </summary>
        protected override int PageSize => 100;

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(RfisVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // The page number and page size pass through unchanged, so which records a page holds
            // is decided by GetRfis.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                VeldalinClient.Extracts.GetRfis(projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

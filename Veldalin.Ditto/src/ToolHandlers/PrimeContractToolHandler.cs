/*
 * Fetches prime contract extracts one page at a time for a project and hands each response to the
 * inherited extract flow as a ResultPage. PageSize is not overridden, so the base class value
 * applies.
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
    public class PrimeContractToolHandler : ExtractToolHandler<PrimeContractVm>
    {
        public PrimeContractToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(PrimeContractVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // Awaiting the gatekeeper's task yields the API response, which ResultPage wraps. Its
            // TotalRecords and rate-limit figures come straight from that response.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.Extracts.GetPrimeContracts(
                projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

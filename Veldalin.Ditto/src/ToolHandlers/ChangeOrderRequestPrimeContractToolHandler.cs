/*
 * Fetches prime-contract change order requests for a project page by page. It is one of three
 * handlers over GetChangeOrderRequests that differ only in the contract type string and the
 * AdditionalDirectoryLevel value.
 */
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers
{
    public class ChangeOrderRequestPrimeContractToolHandler : ExtractToolHandler<ChangeOrderRequestsVm>
    {
        /// <summary>
        /// Hands all seven services to the base constructor in the same order.
        /// </summary>
        public ChangeOrderRequestPrimeContractToolHandler(
            IVeldalinClient client,
            IErrorLogger errorLogger,
            AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService,
            LaunchDarklyService launchDarklyService,
            IExtractsRepository extractsRepository,
            IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        /// <summary>
        /// Fixed AdditionalDirectoryLevel for prime-contract requests, the same label used by the
        /// prime package and potential change order handlers.
        /// </summary>
        protected override string AdditionalDirectoryLevel => "Prime";

        /// <summary>
        /// Asks for 50 requests per page, twice the 25 used by the change order package handlers.
        /// </summary>
        protected override int PageSize => 50;

        /// <summary>
        /// Sends "PrimeContract" with the page number, PageSize and current culture name through
        /// ApiGatekeeper.ExecuteApiAsync, then wraps the awaited result in a ResultPage.
        /// </summary>
        protected override async Task<ResultPage> GetPagedExtractsModelAsync(ChangeOrderRequestsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                    VeldalinClient.Extracts.GetChangeOrderRequests(projectId, "PrimeContract", pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

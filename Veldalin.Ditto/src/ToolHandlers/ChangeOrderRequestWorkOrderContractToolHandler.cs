/*
 * Fetches work-order-contract change order requests for a project page by page. The
 * "WorkOrderContract" filter sent to GetChangeOrderRequests is paired here with the directory
 * label "Subcontract".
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
    public class ChangeOrderRequestWorkOrderContractToolHandler : ExtractToolHandler<ChangeOrderRequestsVm>
    {
        /// <summary>
        /// Passes every dependency to the base unchanged.
        /// </summary>
        public ChangeOrderRequestWorkOrderContractToolHandler(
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
        /// Directory label "Subcontract", matched by hand in this class to the "WorkOrderContract"
        /// filter below.
        /// </summary>
        protected override string AdditionalDirectoryLevel => "Subcontract";

        /// <summary>
        /// Requests 50 change order requests per page.
        /// </summary>
        protected override int PageSize => 50;

        /// <summary>
        /// Calls GetChangeOrderRequests with "WorkOrderContract", the page number, PageSize and
        /// current culture name, and wraps the gatekeeper result in a ResultPage.
        /// </summary>
        protected override async Task<ResultPage> GetPagedExtractsModelAsync(ChangeOrderRequestsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                    VeldalinClient.Extracts.GetChangeOrderRequests(projectId, "WorkOrderContract", pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

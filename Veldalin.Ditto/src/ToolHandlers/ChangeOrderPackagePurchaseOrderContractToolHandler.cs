/*
 * Fetches purchase-order-contract change order packages for a project page by page. It is the
 * second of three handlers that share the GetChangeOrderPackages call and vary only the contract
 * type string and the AdditionalDirectoryLevel value.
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
    public class ChangeOrderPackagePurchaseOrderContractToolHandler : ExtractToolHandler<ChangeOrderPackageVm>
    {
        /// <summary>
        /// Forwards all seven services to the base unchanged; this class stores nothing itself.
        /// </summary>
        public ChangeOrderPackagePurchaseOrderContractToolHandler(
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
        /// Fixed AdditionalDirectoryLevel for this variant; the label contains a space, unlike the
        /// filter string "PurchaseOrderContract".
        /// </summary>
        protected override string AdditionalDirectoryLevel => "Purchase Order";

        /// <summary>
        /// Requests 25 packages per page instead of the base PageSize.
        /// </summary>
        protected override int PageSize => 25;

        /// <summary>
        /// Same call as the sibling handlers but filtered with "PurchaseOrderContract"; the
        /// response is wrapped in a ResultPage after the gatekeeper call completes.
        /// </summary>
        protected override async Task<ResultPage> GetPagedExtractsModelAsync(ChangeOrderPackageVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                    VeldalinClient.Extracts.GetChangeOrderPackages(projectId, "PurchaseOrderContract", pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

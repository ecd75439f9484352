/*
 * Fetches purchase order extract results for a project one page at a time. It overrides only the
 * fetch step and keeps the base's page size and directory settings.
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
    public class PurchaseOrdersToolHandler : ExtractToolHandler<PurchaseOrdersVm>
    {
        /// <summary>
        /// Forwards all seven services to the base constructor in the same order.
        /// </summary>
        public PurchaseOrdersToolHandler(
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
        /// Calls GetPurchaseOrders with the page number, the base PageSize and
        /// CultureInfo.CurrentCulture.Name through ApiGatekeeper.ExecuteApiAsync, then wraps the
        /// awaited result in a ResultPage.
        /// </summary>
        protected override async Task<ResultPage> GetPagedExtractsModelAsync(PurchaseOrdersVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                    VeldalinClient.Extracts.GetPurchaseOrders(projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

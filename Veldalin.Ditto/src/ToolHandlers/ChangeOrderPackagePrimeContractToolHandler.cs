/*
 * Fetches prime-contract change order packages for a project page by page. It is one of three
 * handlers built on the same GetChangeOrderPackages call, which differ only in the contract type
 * string they send and in their AdditionalDirectoryLevel value.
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
    public class ChangeOrderPackagePrimeContractToolHandler : ExtractToolHandler<ChangeOrderPackageVm>
    {
        public ChangeOrderPackagePrimeContractToolHandler(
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
        /// Fixed value for the base's AdditionalDirectoryLevel. It differs from the sibling
        /// handlers' "Purchase Order" and "Subcontract".
        /// </summary>
        protected override string AdditionalDirectoryLevel => "Prime";

        /// <summary>
        /// Overrides the base PageSize, so each request asks for 25 packages.
        /// </summary>
        protected override int PageSize => 25;

        /// <summary>
        /// Sends "PrimeContract" as the contract type filter, with the page number, PageSize and
        /// current culture name. The gatekeeper-wrapped response becomes the ResultPage.
        /// </summary>
        protected override async Task<ResultPage> GetPagedExtractsModelAsync(ChangeOrderPackageVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                    VeldalinClient.Extracts.GetChangeOrderPackages(projectId, "PrimeContract", pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

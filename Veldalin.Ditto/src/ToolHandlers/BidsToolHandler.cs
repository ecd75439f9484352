/*
 * Supplies the bid-specific page request for the ExtractToolHandler base. Each call fetches one
 * page of bid extracts for the project through ApiGatekeeper, using the inherited PageSize and the
 * current culture name, and wraps the response in a ResultPage.
 */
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
    public class BidsToolHandler : ExtractToolHandler<BidsVm>
    {
        public BidsToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper) :
            base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(BidsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // CultureInfo.CurrentCulture is read per call on the calling thread, so the culture
            // name sent is whatever that thread carries when the page is requested.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.Extracts.GetBids(projectId, pageNumber, PageSize,
                CultureInfo.CurrentCulture.Name, cancellationToken)).ConfigureAwait(false));
        }
    }
}

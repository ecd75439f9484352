/*
 * Fetches site instruction extracts one page at a time for a project and returns each API response
 * as a ResultPage. All other extract handling is inherited from ExtractToolHandler.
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
    public class SiteInstructionsToolHandler : ExtractToolHandler<SiteInstructionsVm>
    {
        public SiteInstructionsToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(SiteInstructionsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // The current culture name, for example en-US, and the cancellation token go to
            // GetSiteInstructions along with the project id, page number and page size.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                VeldalinClient.Extracts.GetSiteInstructions(projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

/*
 * Fetches one page of email extracts for a project and wraps it in a ResultPage. The constructor
 * only forwards its services. The rest of the extract work, including the PageSize used here, is
 * inherited from ExtractToolHandler.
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
    public class CommunicationsToolHandler : ExtractToolHandler<CommunicationsVm>
    {
        public CommunicationsToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(CommunicationsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // The API call is handed to the gatekeeper as a lambda so the gatekeeper invokes it
            // itself. The current culture name, such as en-US, is sent with the request.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                VeldalinClient.Extracts.GetEmails(
                    projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

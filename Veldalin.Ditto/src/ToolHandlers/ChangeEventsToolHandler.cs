/*
 * Fetches change-event extract results for a project one page at a time. It supplies only the
 * fetch step to the shared ExtractToolHandler base and keeps the base's page size and other
 * settings.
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
    public class ChangeEventsToolHandler : ExtractToolHandler<ChangeEventsVm>
    {
        /// <summary>
        /// Takes the same seven services as the base and forwards them in the same order, keeping
        /// none of them here.
        /// </summary>
        public ChangeEventsToolHandler(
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
        /// Wraps GetChangeEvents in ApiGatekeeper.ExecuteApiAsync and puts the awaited response
        /// into a ResultPage. The call also sends the page number, PageSize and the current
        /// culture's name, such as "en-US".
        /// </summary>
        protected override async Task<ResultPage> GetPagedExtractsModelAsync(ChangeEventsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                    VeldalinClient.Extracts.GetChangeEvents(projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

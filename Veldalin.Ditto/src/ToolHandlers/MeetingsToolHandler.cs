/*
 * Fetches project meeting extracts page by page for the extract workflow inherited from
 * ExtractToolHandler. Each API response is wrapped in a ResultPage.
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
    public class MeetingsToolHandler : ExtractToolHandler<MeetingsVm>
    {
        public MeetingsToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        /// <summary>
        /// Meetings are requested 50 at a time, overriding the inherited page size that GetMeetings
        /// would otherwise receive.
        /// </summary>
        protected override int PageSize => 50;

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(MeetingsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation that builds the ResultPage run without
            // returning to the captured synchronization context.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
                VeldalinClient.Extracts.GetMeetings(
                    projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }
    }
}

/*
 * Supplies the daily-log page request for the ExtractToolHandler base, with its own page size and
 * warning time limit. Each call fetches one page of daily logs for the project through
 * ApiGatekeeper, sized by the overridden PageSize and tagged with the current culture name, and
 * wraps the response in a ResultPage.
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
    public class DailyLogToolHandler : ExtractToolHandler<DailyLogVm>
    {
        public DailyLogToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper) :
            base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }
        
        /// <summary>
        /// The same PageSize property is passed in the request below, so each daily log page asks
        /// for up to 100 records.
        /// </summary>
        protected override int PageSize => 100;

        protected override TimeSpan WarningTimeLimit => TimeSpan.FromSeconds(60);

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(DailyLogVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // pageNumber is passed through unchanged, and the record count per page comes from the
            // 100-record override above.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.Extracts.GetDailyLogs(
                projectId,
                pageNumber,
                PageSize,
                CultureInfo.CurrentCulture.Name,
                cancellationToken)).ConfigureAwait(false));
        }
    }
}

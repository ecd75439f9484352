/*
 * Supplies the page request for generic tools to the ExtractToolHandler base. The tool type id
 * from the view model selects which tool's records are paged, and the request always uses the
 * fixed "en-US" culture name rather than the current culture used by the other handlers.
 */
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers
{
    internal class GenericToolsToolHandler : ExtractToolHandler<GenericToolsVm>
    {
        public GenericToolsToolHandler(Veldalin.Api.IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(GenericToolsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            // toolVm.ToolTypeId selects the tool, so one handler class serves many generic tools.
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(()=>VeldalinClient.Extracts.GetGenericTools(projectId, toolVm.ToolTypeId, pageNumber, PageSize, 
                "en-US", cancellationToken)).ConfigureAwait(false));
        }
    }
}

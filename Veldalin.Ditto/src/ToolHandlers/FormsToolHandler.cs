/*
 * Lists a project's forms in pages of 1000 and records one extract row for each form. Unlike the
 * other handlers it derives from PagedToolHandler, so it supplies both the page fetch, through
 * Forms.ListAsync, and InsertExtract, which turns each Form into a target subfolder and filename
 * before writing it to ExtractsRepository.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Models;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers
{
    public class FormsToolHandler : PagedToolHandler<FormsVm, Form>
    {
        private const int PAGE_SIZE = 1000;

        /// <summary>
        /// Takes no AttachmentExtractor and uses a different parameter order from the extract
        /// handlers; it forwards six services to PagedToolHandler.
        /// </summary>
        public FormsToolHandler(IVeldalinClient client, AnalyticsService analyticsService, IErrorLogger errorLogger, LaunchDarklyService launchDarklyService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, analyticsService, errorLogger, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        protected override int PageSize => PAGE_SIZE;

        /// <summary>
        /// Resource string returned as this handler's UserVisibleError.
        /// </summary>
        protected override string UserVisibleError => Resources.ErrorProcessingForms;

        /// <summary>
        /// Named arguments pass the project, page number, PageSize and token to Forms.ListAsync
        /// inside the gatekeeper. No culture name is sent here, unlike the extract handlers.
        /// </summary>
        protected override async Task<ResultPage<Form>> GetPagedToolModelAsync(FormsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage<Form>(await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.Forms.ListAsync(projectId: projectId, pageNumber: pageNumber, pageSize: PageSize, cancellationToken: cancellationToken)).ConfigureAwait(false));
        }

        /// <summary>
        /// Files each form in a subfolder named after its sanitized template name. The filename is
        /// the sanitized form name, plus "_MM_dd_yyyy_HH_mm" from CreatedAt when it has a value,
        /// plus the extension of the sanitized attachment filename. For example, a form "Site
        /// Check" with no CreatedAt and attachment "scan.pdf" gives "Site Check.pdf", if sanitizing
        /// leaves both unchanged.
        /// </summary>
        protected override void InsertExtract(FormsVm toolVm, Form toolModel, long extractRequestId, long companyId, long projectId, string toolDirectory)
        {
            var subFolder = toolDirectory + "\\" + FilenameHelper.GetSafeFilename(toolModel.TemplateName);
            var filename = FilenameHelper.GetSafeFilename(toolModel.Name) +
                           (toolModel.CreatedAt.HasValue ? $"_{toolModel.CreatedAt:MM_dd_yyyy_HH_mm}" : string.Empty) +
                           Path2.GetExtension(FilenameHelper.GetSafeFilename(toolModel.Attachment.Filename));
            // Stores the attachment Url with the computed filename and subfolder under the
            // request, tool type, company and project ids.
            ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId, toolModel.Attachment.Url, filename, subFolder);
        }
    }
}

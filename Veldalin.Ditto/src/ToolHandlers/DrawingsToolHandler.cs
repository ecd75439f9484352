/*
 * Lists a project's drawing areas, pages through each area's drawings 1000 at a time, and stores
 * one extract row per drawing with a sanitized PDF file name, a target folder, the drawing
 * serialized as JSON and the attachment flag. The folder path joins the output directory, the tool
 * directory, the area name when there are several areas, an optional drawing set name and the
 * discipline name, each passed through _ToPathSegment. A failure while paging one area is logged
 * and the next area is tried. A failure listing the areas is logged and ends the tool. When every
 * area is done, the number of rows stored for the request and tool is added to the analytics
 * event.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Managers;
using Veldalin.Api.Wrappers;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers
{
    /// <summary>
    /// Queues drawing metadata rather than URLs. The serialized drawing is stored with each row,
    /// and the attachment option flag travels with it.
    /// </summary>
    public class DrawingsToolHandler : BaseToolHandler<DrawingsVm>
    {
        /// <summary>
        /// Records requested per page; page numbers start at 1, and paging stops once the page
        /// number times this size reaches the reported total.
        /// </summary>
        private const int DEFAULT_PAGE_SIZE = 1000;
        private readonly AnalyticsService _analyticsService;

        public DrawingsToolHandler(IVeldalinClient client, AnalyticsService analyticsService, IErrorLogger errorLogger, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper) :
            base(client, errorLogger, extractsRepository, apiGatekeeper)
        {
            _analyticsService = analyticsService;
        }

        public override async Task ExecuteAsync(DrawingsVm toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId, CancellationToken cancellationToken, IProgress<PagedProgress> progress)
        {
            if (!toolVm.IsSelected)
            {
                return;
            }

            string toolRootDirectory;

            try
            {
                using (var requestEvent = _analyticsService.TimeAndTrackEvent(companyId, projectId,
                    "ux.windows.ditto.ecrion_template.retrieved",
                    ("tool_name", toolVm.Name), ("tool_handler", GetType().Name), ("Extract_Request_Id", extractRequestId)))
                {
                    // Areas are listed outside the per-area try, so a failure here goes to the
                    // outer catch and no area is processed.
                    var result = await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.DrawingAreas.ListAsync(projectId)).ConfigureAwait(false);
                    var drawingAreas = result.ResponseObject;
                    toolRootDirectory = $"{outputDirectory}\\{toolVm.ToolDirectory}";

                    foreach (var drawingArea in drawingAreas)
                    {
                        // The OperationCanceledException thrown here is excluded by both catch
                        // filters, so cancellation leaves the method instead of being logged.
                        GlobalCancellation.Token.ThrowIfCancellationRequested();

                        // A subfolder per area is added only when the project has more than one
                        // drawing area.
                        var toolDirectory = drawingAreas.Count > 1 ? $"{toolRootDirectory}\\{_ToPathSegment(drawingArea.Name)}" : toolRootDirectory;

                        try
                        {
                            var iteration = 0;
                            int totalDraws;

                            do
                            {
                                // With 1500 total drawings, page 1 leaves 1500 - 1000 = 500 > 0
                                // and page 2 gives 1500 - 2000, so the loop ends after two calls;
                                // a total of 0 still makes one call.
                                iteration++;
                                // Passing the negated option requests only current revisions
                                // unless all revisions were chosen.
                                var drawingResult = await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.Drawings.ListByDrawingAreaAsync(projectId, drawingArea.Id,
                                    !toolVm.IncludeAllRevisionsOptionsVm.IsSelected, iteration, DEFAULT_PAGE_SIZE, cancellationToken)).ConfigureAwait(false);
                                var drawings = drawingResult.ResponseObject;

                                totalDraws = drawingResult.TotalRecords;

                                foreach (var drawing in drawings)
                                {
                                    GlobalCancellation.Token.ThrowIfCancellationRequested();

                                    // For number A-101, title "Plan/L1" and revision 3, this gives
                                    // "A-101_Plan_L1_Rev.3.pdf", because each invalid file-name
                                    // character becomes "_".
                                    var file = _ToPathSegment($"{drawing.Number}_{drawing.Title}_Rev.{drawing.RevisionNumber}.pdf");
                                    // Set folders are used only when all revisions are included,
                                    // so that revisions of one drawing from different sets do not
                                    // collide. SingleOrDefault throws if two sets share an id, and
                                    // that failure ends this area in the catch below.
                                    var setName = toolVm.IncludeAllRevisionsOptionsVm.IsSelected
                                        ? drawingArea.DrawingSets.SingleOrDefault(s => s.Id == drawing.DrawingSet.Id)?.Name
                                        : null;

                                    // A blank or missing set name yields only the discipline
                                    // folder; otherwise the set folder sits above it, as
                                    // "Set\Discipline".
                                    var disciplineFolderName = string.IsNullOrWhiteSpace(setName)
                                        ? _ToPathSegment(drawing.DrawingDiscipline.Name)
                                        : $"{_ToPathSegment(setName)}\\{_ToPathSegment(drawing.DrawingDiscipline.Name)}";

                                    var drawingDirectory = $"{toolDirectory}\\{disciplineFolderName}";

                                    // URL is null here; the download source is taken from the
                                    // serialized drawing.
                                    ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId, null, file,
                                        drawingDirectory, Newtonsoft.Json.JsonConvert.SerializeObject(drawing), toolVm.AttachmentOptionVm.IsSelected);
                                }
                            } while (totalDraws - iteration * DEFAULT_PAGE_SIZE > 0);
                        }
                        catch (Exception apiException) when (!(apiException is OperationCanceledException))
                        {
                            // Only this area is abandoned: rows already inserted from its earlier
                            // pages stay in the repository, and continue moves on to the next
                            // area.
                            var userVisibleError = Resources.ErrorListingDrawingAreasFormat(drawingArea.Name);
                            await ErrorLogger.LogError(userVisibleError, toolVm.Name);
                            BugsnagHelper.Error(apiException, ("Message", apiException.Message), ("Inner Exception", apiException.InnerException?.Message ?? string.Empty),
                                ("Tool", toolVm.Name), ("User visible error", userVisibleError));
                            continue;
                        }
                    }

                    // The count is read back from the repository after all areas, so it covers
                    // every row stored for this request and tool type.
                    requestEvent.AddProperty("num_entities", ExtractsRepository.GetToolItemCount(extractRequestId, toolVm.ToolTypeId));
                }
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                // The local variable is reused to hold the error message.
                toolRootDirectory = Resources.ErrorListingProjectDrawingAreasFormat(projectId);
                await ErrorLogger.LogError(toolRootDirectory, toolVm.Name);
                BugsnagHelper.Error(e, ("Method", "DrawingsToolHandler.ExecuteAsync"), ("Tool", toolVm.Name), ("User Visible Error", toolRootDirectory));
            }
        }

        /// <summary>
        /// Splitting on Path.GetInvalidFileNameChars and joining with "_" replaces each invalid
        /// character with "_". If the result has only dots and spaces, as ".." or ". .", its dots
        /// become "_", so the segment cannot act as a current or parent directory. "   " contains
        /// no dot and is returned as it is. Null and empty input are returned unchanged, and
        /// interpolating null adds nothing to the path.
        /// </summary>
        private static string _ToPathSegment(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var segment = string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
            return segment.Trim().Trim('.').Length == 0 && segment.Contains(".") ? segment.Replace('.', '_') : segment;
        }
    }
}

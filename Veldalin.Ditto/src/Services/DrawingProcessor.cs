/*
 * Downloads each queued drawing revision as a PDF that includes its public markup layers, and
 * optionally its sketch attachments, into the item's output directory. ProcessQueueItem asks the
 * API to generate the PDF through _EnqueuePdfDownloadPagesAsync. If the returned status is not
 * already complete with a URL, it polls _GetPdfDownloadPagesUrlAsync until a URL appears, an error
 * comes back or ten minutes pass. The URL is stored through the extracts repository before
 * downloading, and the repository record is deleted once every file is written. Failures are
 * reported through BugsnagHelper, and the retry service decides whether a failure becomes a
 * user-visible error.
 */
using Newtonsoft.Json;

using Veldalin.Api;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Models;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using Veldalin.DB.Models;
using Veldalin.DB.Repositories;

using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using DrawingInfo = Veldalin.DB.Models.DrawingInfo;

namespace Veldalin.Ditto.Services
{
    /// <summary>
    /// Items come from the base class queue, whose ProcessAsync calls ProcessQueueItem once per
    /// dequeued item and passes GlobalCancellation.Token as the cancellation token.
    /// </summary>
    public class DrawingProcessor : BaseQueueProcessor<DrawingInfo>
    {
        private readonly FileDownloadService _fileDownloadService;
        private readonly IVeldalinClient _client;
        private readonly AnalyticsService _analyticsService;
        private readonly IExtractsRepository _extractsRepository;
        private readonly IApiGatekeeper _apiGatekeeper;

        public DrawingProcessor(
            FileDownloadService fileDownloadService,
            IVeldalinClient client,
            AnalyticsService analyticsService,
            IErrorLogger errorLogger,
            IRetryService retryService,
            IExtractsRepository extractsRepository,
            IApiGatekeeper apiGatekeeper)
            : base(errorLogger, retryService)
        {
            _fileDownloadService = fileDownloadService;
            _client = client;
            _analyticsService = analyticsService;
            _extractsRepository = extractsRepository;
            _apiGatekeeper = apiGatekeeper;
        }

        /// <summary>
        /// Once deserialization succeeds, each call reports one result to both progress objects. It
        /// reports true when all files downloaded, or when the final retry attempt failed and the
        /// error was logged. It reports false when a non-final attempt failed or the work was
        /// cancelled.
        /// </summary>
        protected override async Task ProcessQueueItem(ProcessingEnvelope<DrawingInfo> envelope, IProgress<bool> taskDoneProgress, IProgress<bool> taskItemDoneProgress, CancellationToken cancellationToken)
        {
            string pdfUrl = null;
            string outputFileName = null;
            var isItemProcessSuccess = false;
            // Deserialization happens outside the try blocks, so malformed JSON propagates to the
            // caller without any progress report.
            var drawing = JsonConvert.DeserializeObject<DrawingRevision>(envelope.Item.DrawingRevision);

            try
            {
                try
                {
                    var companyId = envelope.Item.CompanyId;
                    var projectId = envelope.Item.ProjectId;
                    var outputDirectory = envelope.Item.OutputDirectory;

                    var pdfDownloadPageCompleteStatus = await _EnqueuePdfDownloadPagesAsync(projectId, drawing.Id, cancellationToken);

                    // A complete status with no error and a URL is used directly. Any other status
                    // falls through to polling with the id from this response.
                    if (pdfDownloadPageCompleteStatus.Status.Equals("complete", StringComparison.OrdinalIgnoreCase) &&
                        pdfDownloadPageCompleteStatus.Error == null &&
                        pdfDownloadPageCompleteStatus.Url != null)
                    {
                        pdfUrl = pdfDownloadPageCompleteStatus.Url;
                    }
                    else
                    {
                        pdfUrl = await _GetPdfDownloadPagesUrlAsync(projectId, drawing.Id, pdfDownloadPageCompleteStatus, cancellationToken);
                    }

                    envelope.Item.Url = pdfUrl;
                    _extractsRepository.UpdateDrawing(envelope.Item.Id, pdfUrl);

                    // A malformed URL throws here, outside the download try, so it skips the
                    // download-specific report and goes straight to the retry handling below.
                    var urlToDownload = new Uri(pdfUrl);
                    var newFilename = envelope.Item.FileName;
                    // originalFileName is only the requested path, used in the rename log; the
                    // file itself is written to outputFileName.
                    var originalFileName = outputDirectory + @"\" + newFilename;
                    outputFileName = FilenameHelper.RenameFileNameIfDuplicate(outputDirectory, newFilename, out bool WasRenamed);
                    // When the requested name was taken, the item's directory and file name are
                    // updated to the actual path. An "original,new" CSV row is then logged under
                    // that directory for ErrorLogger.SaveFileMapping.
                    if (WasRenamed)
                    {
                        envelope.Item.OutputDirectory = Path2.GetDirectoryName(outputFileName);
                        envelope.Item.FileName = Path2.GetFileName(outputFileName);
                        _logger.LogFileMapping(envelope.Item.OutputDirectory, originalFileName + "," + outputFileName);
                    }

                    try
                    {
                        // The length returned by the download is attached to the timer before the
                        // using block disposes it.
                        using (var timer = _analyticsService.TimeAndTrackEvent(companyId, projectId, "ux.windows.ditto.drawing.downloaded", ("download_url", pdfUrl), ("Extract_Request_Id", envelope.Item.ExtractRequestId)))
                        {
                            // This uses GlobalCancellation.Token directly; when called from the
                            // base ProcessAsync, it is the same token as cancellationToken.
                            var length = await _fileDownloadService.DownloadUrlAsync(urlToDownload, outputFileName, GlobalCancellation.Token);
                            timer.AddProperty("length", length);
                        }

                        // check if processAttachments is checked and download sketches
                        if (envelope.Item.ProcessAttachments)
                        {
                            // A failure while listing or downloading sketches happens after the
                            // PDF is on disk, but it still skips DeleteDrawing and counts as a
                            // failed item.
                            var listSketchesResponse = (await _apiGatekeeper.ExecuteApiAsync(() => _client.Drawings.ListSketchesAsync(projectId, drawing.Id, cancellationToken))).ResponseObject;
                            foreach (var sketch in listSketchesResponse.Sketches)
                            {
                                urlToDownload = new Uri(sketch.Attachment.Url);
                                string extension = Path2.GetExtension(sketch.Attachment.Filename);
                                // For example, Number "A101", Title "Plan", RevisionNumber 2,
                                // display name "Markup" and an attachment "x.png" give
                                // "A101_Plan_Rev.2_Markup.png".
                                string sketchFilenameNew = drawing.Number + "_" + drawing.Title + "_Rev." + drawing.RevisionNumber + "_" + sketch.MarkupAttachmentDisplayName + extension;
                                originalFileName = outputDirectory + @"\" + sketchFilenameNew;
                                // Sketch renames are logged but, unlike the PDF, do not change the
                                // item's directory or file name.
                                outputFileName = FilenameHelper.RenameFileNameIfDuplicate(outputDirectory, sketchFilenameNew, out WasRenamed);
                                if (WasRenamed)
                                {
                                    _logger.LogFileMapping(Path2.GetDirectoryName(outputFileName), originalFileName + "," + outputFileName);
                                }

                                using (var timer = _analyticsService.TimeAndTrackEvent(companyId, projectId, "ux.windows.ditto.sketch_downloaded", ("download_url", sketch.Attachment.Url), ("Extract_Request_Id", envelope.Item.ExtractRequestId)))
                                {
                                    var sketchLength = await _fileDownloadService.DownloadUrlAsync(urlToDownload, outputFileName, GlobalCancellation.Token);
                                    timer.AddProperty("length", sketchLength);
                                }
                            }
                        }

                        // The repository record is deleted only after every download has
                        // succeeded, just before the item is marked successful.
                        _extractsRepository.DeleteDrawing(envelope.Item.Id);
                        isItemProcessSuccess = true;
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        // Reports download context, then rethrows so the outer handler makes the
                        // retry decision. urlToDownload and outputFileName hold whichever file,
                        // PDF or sketch, was in progress.
                        BugsnagHelper.Error(ex,
                            ("Method", "DrawingProcessor.ProcessQueueItem (download)"),
                            ("Message", ex.Message),
                            ("Inner Exception", ex.InnerException?.Message ?? string.Empty),
                            ("Drawing Id", drawing.Id),
                            ("Download Url", urlToDownload),
                            ("Tool", _extractsRepository.GetToolName(envelope.Item.ToolTypeId) + " Sketch"),
                            ("Output file name", outputFileName)
                        );
                        throw;
                    }
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    // This runs for any non-cancellation failure after deserialization; pdfUrl is
                    // still null if the failure came before a URL was obtained.
                    _extractsRepository.UpdateDrawing(envelope.Item.Id, pdfUrl);
                    // On a non-final attempt the method returns with isItemProcessSuccess false,
                    // so the failure reaches the progress objects without any user-visible error.
                    if (!_retryService.IsLastAttempt)
                    {
                        return;
                    }

                    var userVisibleError = Resources.ErrorProcessingPdfGenerationFormat(drawing.Id);
                    var toolName = _extractsRepository.GetToolName(envelope.Item.ToolTypeId);
                    await _logger.LogError(userVisibleError, toolName, envelope.Item.Url, outputFileName);
                    BugsnagHelper.Error(ex,
                            ("Method", "DrawingProcessor.ProcessQueueItem"),
                            ("Message", ex.Message),
                            ("Inner Exception", ex.InnerException?.Message ?? string.Empty),
                            ("Drawing Id", drawing.Id),
                            ("Download Url", envelope.Item.Url),
                            ("Tool", toolName),
                            ("User Visible Error", userVisibleError)
                        );
                    // After the last attempt the error is recorded for the user, and the item is
                    // reported as true so it counts as handled.
                    isItemProcessSuccess = true;
                }
            }
            finally
            {
                // The finally runs after success, handled failure and cancellation alike.
                taskDoneProgress.Report(isItemProcessSuccess);
                taskItemDoneProgress.Report(isItemProcessSuccess);
            }
        }

        /// <summary>
        /// Requests PDF generation for the drawing with its public markup layers and returns the
        /// server's first status, which may already carry the URL. IO and cancellation exceptions
        /// pass through unreported; any other exception is sent to Bugsnag with the drawing id and
        /// rethrown.
        /// </summary>
        private async Task<PdfDownloadPageComplete> _EnqueuePdfDownloadPagesAsync(long projectId, long drawingId, CancellationToken cancellationToken)
        {
            try
            {
                // get the markup layer ids
                var markupLayersResponse = await _apiGatekeeper.ExecuteApiAsync(() => _client.MarkupLayers.ListAsync(projectId, drawingId));
                // Only public layers are included; when there are none, the request carries an
                // empty id array.
                var markupLayerIds = markupLayersResponse.ResponseObject.Where(layer => layer.IsPublic).Select(layer => layer.Id).ToArray();

                // send the markup layer ids to generate a pdf link on the Veldalin side
                var pdfDownloadPagesResponse = await _apiGatekeeper.ExecuteApiAsync(
                    () => _client.Drawings.EnqueuePdfDownloadPagesAsync(projectId, drawingId, new PdfDownloadPagePostBody { PdfDownloadPage = new PdfDownloadPagePostBodyPdfDownloadPage { MarkupLayerIds = markupLayerIds } }, cancellationToken)
                );

                return pdfDownloadPagesResponse.ResponseObject;
            }
            catch (System.IO.IOException ex)
            {
                throw ex;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex,
                            ("Method", "DrawingProcessor._EnqueuePdfDownloadPagesAsync"),
                            ("Message", ex.Message),
                            ("Inner Exception", ex.InnerException?.Message ?? string.Empty),
                            ("Error", $"Error queuing pdf generation for drawing with id {drawingId}")
                        );
                throw;
            }
        }

        /// <summary>
        /// Polls the status every 10 seconds and returns the URL once the status is complete with
        /// no error. It throws through _BugsnagAndThrow when a complete status lacks a URL or has
        /// an error, when the status is "error", or when more than 10 minutes have passed since
        /// polling started, which allows about 60 polls.
        /// </summary>
        private async Task<string> _GetPdfDownloadPagesUrlAsync(long projectId, long drawingId, PdfDownloadPageComplete pdfDownloadPageCompleteStatus, CancellationToken cancellationToken)
        {
            if (!pdfDownloadPageCompleteStatus.Id.HasValue)
            {
                // _BugsnagAndThrow always throws, so the casts of Id below run only when Id has a
                // value.
                _BugsnagAndThrow(projectId, drawingId, 0, "pdfDownloadPageCompleteStatus has null Id");
            }

            var startTime = DateTime.Now;
            while (true)
            {
                var pdfResponse = await _apiGatekeeper.ExecuteApiAsync(
                    () => _client.Drawings.ShowPdfDownloadPagesAsync(projectId, drawingId, ((long)pdfDownloadPageCompleteStatus.Id), cancellationToken)
                );
                var pdfDownloadPageResult = pdfResponse.ResponseObject;
                if (pdfDownloadPageResult.Status.Equals("complete", StringComparison.OrdinalIgnoreCase))
                {
                    if (pdfDownloadPageResult.Error == null && pdfDownloadPageResult.Url != null)
                    {
                        return pdfDownloadPageResult.Url;
                    }

                    _BugsnagAndThrow(projectId, drawingId, (long)pdfDownloadPageCompleteStatus.Id, "Failed to generate pdf file for drawing with status complete");
                }
                else if (pdfDownloadPageResult.Status.Equals("error", StringComparison.OrdinalIgnoreCase) || DateTime.Now.Subtract(startTime) > TimeSpan.FromMinutes(10))
                {
                    var format = "Pdf status: {0}, Error: {1}, Drawing Id: {2}, Time: {3}";
                    var errorMessage = string.Format(format, pdfDownloadPageResult.Status, pdfDownloadPageResult.Error, drawingId, DateTime.Now.Subtract(startTime));
                    _BugsnagAndThrow(projectId, drawingId, ((long)pdfDownloadPageCompleteStatus.Id), errorMessage);
                }

                // Cancelling during the delay throws OperationCanceledException, which the
                // callers' filters let through without logging.
                await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken);
            }
        }

        /// <summary>
        /// Wraps the message in a VeldalinException with status 500, reports it with the project,
        /// drawing and status ids, then throws it. It never returns normally.
        /// </summary>
        private void _BugsnagAndThrow(long projectId, long drawingId, long pdfDownloadPageCompleteStatusId, string message)
        {
            var exception = new VeldalinException(message, HttpStatusCode.InternalServerError);
            BugsnagHelper.Error(exception,
                    ("Method", "DrawingProcessor.__BugsnagAndThrow"),
                    ("ProjectId", projectId),
                    ("DrawingId", drawingId),
                    ("pdfDownloadPageCompleteStatusId", pdfDownloadPageCompleteStatusId),
                    ("Message", message)
                );
            throw exception;
        }
    }
}

/*
 * Downloads one queued attachment per call to ProcessQueueItem, which the base queue processor
 * drives. The target name is first made unique in the output directory and the item updated to
 * match; the download runs inside a timed analytics event, and on success the attachment row is
 * deleted. An inaccessible file is logged and dropped without retry, while other errors delete any
 * partial file and go through _ProcessExceptionAndRetry, which either leaves the item for another
 * attempt or, on the last attempt, logs the failure. Cancellation passes through, and the finally
 * reports the outcome to both progress reporters.
 */
using Veldalin.DB.Models;
using Veldalin.DB.Repositories;
using Veldalin.Ditto.Exceptions;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AttachmentInfo = Veldalin.DB.Models.AttachmentInfo;

namespace Veldalin.Ditto.Services
{
    public class AttachmentProcessor : BaseQueueProcessor<AttachmentInfo> {
        private readonly FileDownloadService _fileDownloadService;
        private readonly AnalyticsService _analyticsService;
        private readonly IExtractsRepository _extractsRepository;

        public AttachmentProcessor(FileDownloadService fileDownloadService, IErrorLogger errorLogger, AnalyticsService analyticsService, IExtractsRepository extractsRepository,
            IRetryService retryService) : base(errorLogger, retryService) {
            _fileDownloadService = fileDownloadService;
            _analyticsService = analyticsService;
            _extractsRepository = extractsRepository;
        }

        protected override async Task ProcessQueueItem(ProcessingEnvelope<AttachmentInfo> envelope,
            IProgress<bool> taskDoneProgress, IProgress<bool> taskItemDoneProgress, CancellationToken cancellationToken) {
            // True once the item is finished with: downloaded, skipped as inaccessible, or given
            // up on the last attempt; it stays false for a pending retry or a cancellation, and
            // that value is what the finally reports.
            bool isItemProcessSuccess = false;
            string outputFileName = string.Empty;
            var urlToDownload = new Uri(envelope.Item.Url);
            try {
                try {
                    // When the target name is taken, the helper returns a different path and sets
                    // fileExists; the mapping from the old path to the new one is logged and the
                    // item is switched to the new directory and name.
                    outputFileName = FilenameHelper.RenameFileNameIfDuplicate(envelope.Item.OutputDirectory, envelope.Item.FileName, out bool fileExists);
                    if (fileExists) {
                        _logger.LogFileMapping(Path2.GetDirectoryName(outputFileName),envelope.Item.OutputDirectory+"\\"+envelope.Item.FileName +","+outputFileName);
                        // Updating the item matters: _TryDeletePartialFile and the cleanup below
                        // build their path from these fields, so they remove the renamed download
                        // and not the file that already existed.
                        envelope.Item.OutputDirectory = Path2.GetDirectoryName(outputFileName);
                        envelope.Item.FileName = Path2.GetFileName(outputFileName);
                    }

                    try {
                        // The using disposes the event even when the download throws, so a timing
                        // row is stored either way, with length added only on success.
                        using (var ev = _analyticsService.TimeAndTrackEvent(
                            envelope.Item.CompanyId,
                            envelope.Item.ProjectId,
                            "ux.windows.ditto.attachment.downloaded",
                            ("download_url", envelope.Item.Url),
                            ("Extract_Request_Id", envelope.Item.ExtractRequestId))) {
                            long fileLength = await _fileDownloadService.DownloadUrlAsync(urlToDownload, outputFileName, cancellationToken);
                            ev.AddProperty("length", fileLength);
                        }

                        // The row is deleted only after the download completes, so an interrupted
                        // download leaves it in place.
                        _extractsRepository.DeleteAttachment(envelope.Item.Id);
                        isItemProcessSuccess = true;
                    }
                    catch (FileNotAccessibleException fnae) {
                        await _LogFileNotAccessibleError(envelope, urlToDownload, outputFileName, fnae);
                        _TryDeletePartialFile(envelope);
                        _extractsRepository.DeleteAttachment(envelope.Item.Id);
                        isItemProcessSuccess = true;
                    }
                    catch (Exception e) when (!(e is TaskCanceledException) && !(e is OperationCanceledException)) {
                        BugsnagHelper.Error(e);
                        _TryDeletePartialFile(envelope);
                        if (!e.IsDiskFull()) {
                            BugsnagHelper.Error(e);
                        }

                        string file = Path.Combine(envelope.Item.OutputDirectory, envelope.Item.FileName);
                        if (File.Exists(file)) {
                            try {
                                File.Delete(file);
                            }
                            catch (Exception) { }
                        }
                        // Returning here still runs the finally, which reports false because
                        // another attempt remains.
                        bool isRetry = await _ProcessExceptionAndRetry(envelope, urlToDownload, outputFileName, e);
                        if (isRetry) return;
                        isItemProcessSuccess = true;

                    }
                }
                catch (IOException e) when (!e.IsDiskFull()){
                    throw;
                }
                catch (Exception e) when (!(e is OperationCanceledException)) {
                    BugsnagHelper.Error(e);
                    bool isRetry = await _ProcessExceptionAndRetry(envelope, urlToDownload, outputFileName, e);
                    if (isRetry) return;
                    isItemProcessSuccess = true;
                }
            }
            finally {
                taskDoneProgress.Report(isItemProcessSuccess);
                taskItemDoneProgress.Report(isItemProcessSuccess);
            }
        }

        /// <summary>
        /// Uses the item's current directory and name, which point at the renamed target when a
        /// duplicate existed; a failed delete is ignored.
        /// </summary>
        private void _TryDeletePartialFile(ProcessingEnvelope<AttachmentInfo> envelope) {
            var file = Path.Combine(envelope.Item.OutputDirectory, envelope.Item.FileName);
            if (!File.Exists(file)) {
                return;
            }

            try {
                File.Delete(file);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Logs the user-visible error, plus an info line giving the status both as a number and by
        /// name and noting that no retry follows.
        /// </summary>
        private async Task _LogFileNotAccessibleError(ProcessingEnvelope<AttachmentInfo> envelope, Uri urlToDownload, string outputFileName, FileNotAccessibleException fnae) {
            string toolName = _extractsRepository.GetToolName(envelope.Item.ToolTypeId);
            string message = Resources.ErrorDownloadingFile2;
            await _logger.LogError(message, toolName, urlToDownload.AbsoluteUri, outputFileName);
            _logger.LogInfo($"File not accessible (HTTP {(int)fnae.StatusCode} {fnae.StatusCode}). " +
                $"Skipping retry. Url: \"{urlToDownload}\". Output: \"{outputFileName}\".");
        }

        /// <summary>
        /// Updates the attachment row on every failure, then returns true while attempts remain so
        /// the caller stops without marking the item done; on the last attempt it logs the user
        /// error, reports to Bugsnag unless the disk is full, and returns false so the item is
        /// treated as finished.
        /// </summary>
        private async Task<bool> _ProcessExceptionAndRetry(ProcessingEnvelope<AttachmentInfo> envelope, Uri urlToDownload, string outputFileName, Exception e) {
            _extractsRepository.UpdateAttachment(envelope.Item.Id);
            if (!_retryService.IsLastAttempt) {
                return true;
            }

            string userVisibleError = Resources.ErrorDownloadingFile2;
            var toolName = _extractsRepository.GetToolName(envelope.Item.ToolTypeId);
            await _logger.LogError(userVisibleError, toolName, urlToDownload.AbsoluteUri, outputFileName);
            if (!e.IsDiskFull()) {
                BugsnagHelper.Error(e,
                    ("Method", "AttachmentProcessor.ProcessQueueItem"),
                    ("Message", e.Message),
                    ("Inner Exception", e.InnerException?.Message ?? string.Empty),
                    ("Tool", toolName),
                    ("User Visible Error", userVisibleError),
                    ("Download Url", urlToDownload),
                    ("Output file name", outputFileName));
            }
            return false;
        }
    }
}

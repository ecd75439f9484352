/*
 * Turns a queued template into a PDF by getting a rendered-document URL from one of two backends
 * and then downloading that URL into the item's output directory under a name that does not
 * collide with an existing file. The template record is deleted only after a successful download.
 * Rendering or renaming failures reach the outer catch, and download failures are handled by the
 * inner download catch. Both paths call _ProcessExceptionAndRetry, which updates the record and
 * decides whether this pass ends quietly for a retry or reports a final error. The finally block
 * reports progress on every exit, including cancellation, which bypasses every catch filter and
 * leaves the reported value false.
 */
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using Veldalin.DB.Models;
using Veldalin.DB.Repositories;

using System;
using System.Threading;
using System.Threading.Tasks;
using TemplateInfo = Veldalin.DB.Models.TemplateInfo;

namespace Veldalin.Ditto.Services
{
    /// <summary>
    /// _logger and _retryService come from BaseQueueProcessor, which calls ProcessQueueItem for
    /// each queued TemplateInfo.
    /// </summary>
    public class EcrionProcessor : BaseQueueProcessor<TemplateInfo>
    {
        private readonly EcrionService _ecrionService;
        private readonly FileDownloadService _fileDownloadService;
        private readonly AnalyticsService _analyticsService;
        /// <summary>
        /// Used to look up tool names for error messages and to delete the template record on
        /// success or update it on failure.
        /// </summary>
        private readonly IExtractsRepository _extractsRepository;
        private readonly LaunchDarklyService _launchDarklyService;

        public EcrionProcessor(EcrionService ecrionService, FileDownloadService fileDownloadService, IErrorLogger errorLogger, AnalyticsService analyticsService, IExtractsRepository extractsRepository, IRetryService retryService, LaunchDarklyService launchDarklyService)
            : base(errorLogger, retryService)
        {
            _ecrionService = ecrionService;
            _fileDownloadService = fileDownloadService;
            _analyticsService = analyticsService;
            _extractsRepository = extractsRepository;
            _launchDarklyService = launchDarklyService;
        }

        /// <summary>
        /// Two phases: render the template to a URL, then download it. Either phase failing goes
        /// through the shared retry logic.
        /// </summary>
        protected override async Task ProcessQueueItem(ProcessingEnvelope<TemplateInfo> item, IProgress<bool> taskDoneProgress, IProgress<bool> taskItemDoneProgress, CancellationToken cancellationToken)
        {
            // Stays false on cancellation and whenever another attempt is pending, so progress
            // then reports a failure.
            var isItemProcessSuccess = false;
            // Starts empty rather than null, so a failure before rendering finishes passes an
            // empty URL to the error log and the Bugsnag report.
            string urlToDownload = String.Empty;
            string outputFileName = string.Empty;
            try
            {
                var companyId = item.Item.CompanyId;
                var projectId = item.Item.ProjectId;
                var templateName = item.Item.TemplateName;
                try
                {
                    // The timer is disposed when the block exits, so the timed span covers only
                    // the backend call, including when it throws.
                    using (_analyticsService.TimeAndTrackEvent(companyId, projectId, "ux.windows.ditto.ecrion_template.processed", ("template_name", templateName), ("company_id", item.Item.CompanyId)))
                    {
                        // A feature flag, defaulting to false, picks the rendering backend. Only
                        // the older path writes the URL back to the item.
                        if (_launchDarklyService.BoolVariation("pdfts-extracts-integration-enabled", false))
                        {
                            _logger.LogInfo("USING PDFTS SERVICE");
                            _logger.LogInfo("Template Name:" + templateName);
                            // Both backends and the later download use GlobalCancellation.Token,
                            // and the cancellationToken parameter is not passed to either of them.
                            urlToDownload = await _ecrionService.GetProcessedDocumentUrlByPDFTS(item.Item.Xml, templateName, item.Item.CompanyId.ToString(), GlobalCancellation.Token);
                        } else
                        {
                            _logger.LogInfo("USING OLD ECRION SERVICE");
                            // This path also takes the item's Uuid and its currently stored Url.
                            // The PDFTS path takes the template name and the company id as a
                            // string instead.
                            urlToDownload = await _ecrionService.GetProcessedDocumentUrl(item.Item.Xml, item.Item.Uuid, item.Item.Url, GlobalCancellation.Token);
                            item.Item.Url = urlToDownload;
                        }

                    }
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    // A rendering failure shows a user-visible error at once, before the retry
                    // decision. Rethrowing then sends it to the outer handler as well.
                    var userVisibleError = Resources.ErrorProcessingTemplateFormat(item.Item.FileName);
                    var toolName = _extractsRepository.GetToolName(item.Item.ToolTypeId);
                    await _logger.LogError(userVisibleError, toolName);
                    BugsnagHelper.Error(ex,
                        ("Method", "EcrionProcessor.ProcessQueueItem (processing)"),
                        ("Message", ex?.Message),
                        ("Inner Exception", (ex?.InnerException?.Message) ?? string.Empty),
                        ("Tool", toolName),
                        ("User Visible Error", (userVisibleError)),
                        ("Filename", (item.Item.FileName))
                    );
                    throw;
                }
                
                // The ".pdf" extension is added here, so FileName is stored without one. After a
                // rename, FileName keeps the extension.
                var filename = item.Item.FileName + @".pdf";
                var originalFileName = item.Item.OutputDirectory + @"\" + filename;
                // For example, FileName "Report" becomes "Report.pdf". If that file already
                // exists, the helper returns a different path and sets WasRenamed.
                outputFileName = FilenameHelper.RenameFileNameIfDuplicate(item.Item.OutputDirectory, filename, out bool WasRenamed);
                if(WasRenamed)
                {
                    // The item is updated from the path actually used, so the mapping below is
                    // filed under the real directory.
                    item.Item.OutputDirectory = Path2.GetDirectoryName(outputFileName);
                    item.Item.FileName = Path2.GetFileName(outputFileName);
                    // The row is "original,new" and stays in memory until
                    // ErrorLogger.SaveFileMapping writes it out.
                    _logger.LogFileMapping(item.Item.OutputDirectory, originalFileName + "," + outputFileName);
                }

                try
                {
                    using (var timer = _analyticsService.TimeAndTrackEvent(companyId, projectId, "ux.windows.ditto.ecrion_report.downloaded", ("template_name", templateName), ("download_url", urlToDownload), ("Extract_Request_Id", item.Item.ExtractRequestId)))
                    {
                        // new Uri throws on an empty or malformed URL, and that failure lands in
                        // the catch below like any download error.
                        var length = await _fileDownloadService.DownloadUrlAsync(new Uri(urlToDownload), outputFileName, GlobalCancellation.Token);
                        timer.AddProperty("length", length);
                    }

                    // The template record is deleted only after a successful download.
                    _extractsRepository.DeleteTemplate(item.Item.Id);
                    isItemProcessSuccess = true;
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    // A true result means another attempt will follow, so this pass reports a
                    // failure.
                    if (await _ProcessExceptionAndRetry(item, urlToDownload, outputFileName, ex))
                    {
                        // Returning inside the try still runs the finally block, which reports
                        // false.
                        return;
                    }
                    
                    // On the last attempt, the failure has already been shown to the user, so the
                    // item counts as done.
                    isItemProcessSuccess = true;
                }
                
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // Download failures never reach this handler, because the inner download catch
                // does not rethrow them.
                if (await _ProcessExceptionAndRetry(item, urlToDownload, outputFileName, ex))
                {
                    return;
                }
                    
                isItemProcessSuccess = true;
            }
            finally
            {
                taskDoneProgress.Report(isItemProcessSuccess);
                taskItemDoneProgress.Report(isItemProcessSuccess);
            }
        }

        /// <summary>
        /// Returns true when a retry is still pending, after updating the stored record. On the
        /// last attempt, it logs a user-visible error and Bugsnag report and returns false.
        /// </summary>
        private async Task<bool> _ProcessExceptionAndRetry(ProcessingEnvelope<TemplateInfo> item, string urlToDownload, string outputFileName, Exception e)
        {
            // The record is updated on every failure, before the attempt check, and only the Id is
            // passed.
            _extractsRepository.UpdateTemplate(item.Item.Id);

            // IsLastAttempt comes from the retry service shared through the base class.
            if (!_retryService.IsLastAttempt)
            {
                return true;
            }

            var userVisibleError = Resources.ErrorDownloadingProcessedTemplateFormat(item.Item.FileName);
            var toolName = _extractsRepository.GetToolName(item.Item.ToolTypeId);
            // urlToDownload and outputFileName may still hold their initial empty values when the
            // failure happened before they were set.
            await _logger.LogError(userVisibleError, toolName, urlToDownload, outputFileName);
            BugsnagHelper.Error(e,
                ("Method", "EcrionProcessor.ProcessQueueItem (download)"),
                ("Message", e.Message),
                ("Inner Exception", (e.InnerException?.Message) ?? string.Empty),
                ("Tool", toolName),
                ("User Visible Error", (userVisibleError)),
                ("Filename", (item.Item.FileName)),
                ("Download Url", (urlToDownload)),
                ("Output file name", (outputFileName))
            );

            return false;
        }
    }
}

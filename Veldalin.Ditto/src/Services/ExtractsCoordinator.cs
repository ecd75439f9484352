/*
 * Runs one extract for a company and project. It records an extract request, then asks every
 * registered handler of each selected tool to gather the work for it. It then downloads the
 * gathered attachments, templates and drawings through three queue processors, and retries
 * failures while the retry service allows. Progress reaches the shared ProgressVm and
 * ProgressItemVm through Progress<T> callbacks. The per-kind counts that _SetProgressAndTitle
 * reads are kept in fields that _ProcessExtractItems later uses to size its batches, so that
 * method must run first. Items the repository still holds after processing are counted as failures
 * and decide whether the request ends Completed or Failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.Api.Models;
using Veldalin.Ditto.Exceptions;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.Ditto.ViewModels.Tools.Base;
using Veldalin.DB.Enums;
using Veldalin.DB.Models;
using Veldalin.DB.Repositories;
using Serilog;
using SimpleInjector;
using AttachmentInfo = Veldalin.DB.Models.AttachmentInfo;
using DrawingInfo = Veldalin.DB.Models.DrawingInfo;
using TemplateInfo = Veldalin.DB.Models.TemplateInfo;

namespace Veldalin.Ditto.Services
{
    public class ExtractsCoordinator : BaseVm
    {
        private readonly Container _container;
        private readonly AnalyticsService _analyticsService;
        private readonly IRetryService _retryService;
        private readonly IExtractsRepository _extractsRepository;
        private readonly IProgress<PagedProgress> _toolHandlerPageProgress;
        /// <summary>
        /// Per-kind and total counts captured once by _SetProgressAndTitle; they stay fixed while
        /// batches and retries run.
        /// </summary>
        private int _attachmentsCount;
        private int _templatesCount;
        private int _drawingsCount;
        private int _totalCount;
        /// <summary>
        /// Batch bound: _ProcessExtractItems runs _totalCount / MaxDownloads + 1 rounds per tool,
        /// e.g. 40000 items give 40000 / 15000 + 1 = 3 rounds.
        /// </summary>
        private const int MaxDownloads = 15000;
        private bool _progressStarted;
        private string _projectOutputDirectory;
        private IList<BaseToolVm> _selectedTools;
        private BaseToolVm _currentTool;

        public ExtractsCoordinator(
            Container container,
            AnalyticsService analyticsService,
            IErrorLogger errorLogger,
            IRetryService retryService,
            IExtractsRepository extractsRepository,
            ProgressVm progressVm,
            ProgressItemVm progressItemVm)
        {
            _container = container;
            _analyticsService = analyticsService;
            _retryService = retryService;
            _extractsRepository = extractsRepository;
            ErrorLogger = errorLogger;
            Progress = progressVm;
            // Reset is called on the injected instance so the run starts from a cleared state,
            // whatever values it held.
            Progress.Reset();
            ProgressItem = progressItemVm;
            // Progress<T> posts each report to the synchronization context captured at
            // construction, so processor workers can report from any thread. A false report is
            // ignored, so only successes advance the counters.
            TaskDoneProgress = new Progress<bool>(result =>
            {
                if (result) Progress.Current++;
            });
            TaskItemDoneProgress = new Progress<bool>(result =>
            {
                if (result) ProgressItem.Current++;
            });
            // Handlers report paged fetches with absolute values, so Current and Max are replaced
            // rather than incremented.
            _toolHandlerPageProgress = new Progress<PagedProgress>(value =>
            {
                Progress.Current = value.CurrentRecordCount;
                Progress.Max = value.TotalRecords;
                Progress.TimeRemaining = value.TimeRemaining;
            });
        }

        private Progress<bool> TaskDoneProgress { get; }
        private Progress<bool> TaskItemDoneProgress { get; }

        public IErrorLogger ErrorLogger { get; }

        public bool ProgressStarted
        {
            get => _progressStarted;
            set => SetProperty(ref _progressStarted, value);
        }

        public ProgressVm Progress { get; }

        public ProgressItemVm ProgressItem { get; set; }

        public string ProjectOutputDirectory
        {
            get => _projectOutputDirectory;
            set => SetProperty(ref _projectOutputDirectory, value);
        }

        public IList<BaseToolVm> SelectedTools
        {
            get => _selectedTools;
            set => SetProperty(ref _selectedTools, value);
        }

        public BaseToolVm CurrentTool
        {
            get => _currentTool;
            set => SetProperty(ref _currentTool, value);
        }

        /// <summary>
        /// Errors raised inside the try end as a request status and a Progress message rather than
        /// an exception. Errors in the setup before the try, or from the analytics calls in
        /// finally, still reach the caller. selectedCompany and selectedProject are dereferenced at
        /// once and must not be null.
        /// </summary>
        public async Task ProcessExtract(
            IEnumerable<BaseToolVm> tools,
            string outputDirectory,
            Company selectedCompany,
            Project selectedProject)
        {
            BugsnagHelper.SetCompany(selectedCompany.Id, selectedCompany.Name);
            BugsnagHelper.SetProject(selectedProject.Id, selectedProject.Name);

            // Sorting by name fixes the order in which handlers run and tools are downloaded.
            SelectedTools = tools.Where(tool => tool.IsSelected).OrderBy(tool => tool.Name).ToList();

            var numTools = SelectedTools.Count;
            var projectExtractDir =
                FilenameHelper.GetProjectExtractsDirectory(selectedProject.Number, selectedProject.Name);
            // The output path is outputDirectory, then the project folder, then a timestamp folder
            // at minute resolution, all passed through GetSafePathName.
            ProjectOutputDirectory =
                FilenameHelper.GetSafePathName(
                    Path2.Combine(outputDirectory, projectExtractDir, $"{DateTime.Now:yyyy_MM_dd_HH_mm}"));
            // Each tool becomes a (name, flags) tuple with one 1 or 0 per option. Joined, a tool
            // named Photos with options selected, unselected, selected appears as (Photos, 1,0,1).
            var toolSelections = SelectedTools
                .Select(tool => (tool.Name,
                    string.Join(",", tool.Options.Select(option => option.IsSelected ? 1 : 0).ToList()))).ToList();

            Log.Information("Directory: {Directory} Tools: {Tools}", ProjectOutputDirectory,
                string.Join(",", toolSelections));

            // The request row is created before the try, so its Id exists for every catch and for
            // the finally block.
            var extractRequest = _extractsRepository.Insert(selectedCompany.Id, selectedProject.Id,
                string.Join(",", toolSelections), ProjectOutputDirectory, DateTimeOffset.UtcNow);

            try
            {
                await _CreateAnalyticEvent(selectedCompany.Id, selectedProject.Id, extractRequest.Id,
                    "ux.windows.ditto.extract_process.started").ConfigureAwait(false);

                // Kept false during handler discovery; _SetProgressAndTitle sets it true once the
                // download counts are known.
                ProgressStarted = false;
                for (var i = 0; i < numTools; i++)
                {
                    // Checked before each tool so a cancel between tools stops the loop; the
                    // exception lands in the OperationCanceledException catch below.
                    GlobalCancellation.Token.ThrowIfCancellationRequested();
                    var tool = SelectedTools[i];
                    // Handlers are looked up by the closed generic IToolHandler<T> for the tool's
                    // runtime type, and every handler the container returns runs in turn.
                    var toolType = typeof(IToolHandler<>).MakeGenericType(tool.GetType());
                    var handlers = _container.GetAllInstances(toolType);
                    if (handlers is null) throw new NoToolHandlerException("No handler found for " + tool.Name);
                    _IndicateCurrentProcess(Resources.IdentifyingWorkForFormat(tool.Name),
                        ProcessingStatus.Running);
                    foreach (var handler in handlers)
                    {
                        await ((IToolHandler) handler).ExecuteAsync(
                            tool,
                            extractRequest.Id,
                            ProjectOutputDirectory,
                            selectedCompany.Id,
                            selectedProject.Id,
                            GlobalCancellation.Token,
                            _toolHandlerPageProgress).ConfigureAwait(false);

                        // Clears the paged values one handler reported before the next one starts.
                        Progress.ResetProgress();
                    }
                }

                // Switches Progress from handler paging to per-item download counting.
                Progress.Reset();
                _SetProgressAndTitle(extractRequest.Id);

                await _ProcessExtractItems(_container, extractRequest.Id).ConfigureAwait(false);

                // Each round re-reads what remains in the repository; the retry service alone
                // decides how many rounds happen.
                while (_retryService.ShouldAttemptAgain())
                    await _RetryFailures(extractRequest.Id).ConfigureAwait(false);

                ProgressItem.Reset();
                // Anything still counted after the retries is treated as failed, so any count
                // above zero marks the request Failed.
                var count = _GetExtractItemsCount(extractRequest.Id);
                if (count > 0)
                {
                    ErrorLogger.LogInfo($"Failed items count-{count}");
                    _IndicateCurrentProcess(Resources.ProcessingCompletedWithErrors, ProcessingStatus.Failure);
                    _extractsRepository.UpdateExtractStatus(extractRequest.Id, ExecutionStatus.Failed);
                }
                else
                {
                    _IndicateCurrentProcess(Resources.ProcessingCompleted, ProcessingStatus.Success);
                    _extractsRepository.UpdateExtractStatus(extractRequest.Id, ExecutionStatus.Completed);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation from GlobalCancellation or from the download layer ends here and
                // marks the request Cancelled.
                _extractsRepository.UpdateExtractStatus(extractRequest.Id, ExecutionStatus.Cancelled);
                Progress.Reset();
                ProgressItem.Reset();
                _IndicateCurrentProcess(Resources.ProcessingCanceled, ProcessingStatus.Canceled);
                BugsnagHelper.Error(ex, ("Method", "ExtractsCoordinator.ProcessExtract.OCException"));
            }
            catch (IOException ioException)
            {
                // A full disk gets its own message; other I/O errors share a generic file error
                // message.
                var processingMessage = ioException.IsDiskFull()
                    ? Resources.IOError
                    : Resources.IoFileError;
                _IndicateCurrentProcess(processingMessage, ProcessingStatus.Failure);
                _extractsRepository.UpdateExtractStatus(extractRequest.Id, ExecutionStatus.Failed);
            }
            catch (Exception ex)
            {
                var errorMessage = Resources.ProcessingStopped;
                _IndicateCurrentProcess(errorMessage, ProcessingStatus.Failure);
                _extractsRepository.UpdateExtractStatus(extractRequest.Id, ExecutionStatus.Failed);
                BugsnagHelper.Error(ex, ("Method", "ExtractsCoordinator.ProcessExtract.Exception"));
            }
            finally
            {
                // The event name follows the global token, so a cancel requested at any point
                // before this block logs canceled.
                if (!GlobalCancellation.Token.IsCancellationRequested)
                    await _CreateAnalyticEvent(selectedCompany.Id, selectedProject.Id, extractRequest.Id,
                            "ux.windows.ditto.extract_process.completed")
                        .ConfigureAwait(false);
                else
                    await _CreateAnalyticEvent(selectedCompany.Id, selectedProject.Id, extractRequest.Id,
                            "ux.windows.ditto.extract_process.canceled")
                        .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends a named event with the request id plus the application and OS versions as an
        /// anonymous attribute object.
        /// </summary>
        private async Task _CreateAnalyticEvent(long companyId, long projectId, long extractRequestId, string eventName)
        {
            var attributes = new
            {
                ExtractRequestId = extractRequestId,
                ApplicationVersion = AppInfoHelper.GetApplicationVersion(),
                OperatingSystemVersion = AppInfoHelper.GetOsVersion()
            };

            await _analyticsService.TrackEventAsync(companyId,
                projectId,
                eventName,
                attributes
            ).ConfigureAwait(false);
        }

        private void _IndicateCurrentProcess(string text, ProcessingStatus status)
        {
            Progress.Text = text;
            Progress.ProcessingStatus = status;
        }

        /// <summary>
        /// Reads the per-kind counts once, stores them in the shared fields and sets Progress.Max
        /// to their sum. For example, 120 attachments, 30 templates and 50 drawings give Max 200.
        /// </summary>
        private void _SetProgressAndTitle(long extractRequestId)
        {
            _attachmentsCount = _extractsRepository.GetAttachmentsCount(extractRequestId);
            _templatesCount = _extractsRepository.GetTemplatesCount(extractRequestId);
            _drawingsCount = _extractsRepository.GetDrawingsCount(extractRequestId);
            _totalCount = _attachmentsCount + _templatesCount + _drawingsCount;

            ErrorLogger.LogInfo(
                $"Attachments-{_attachmentsCount}, Templates-{_templatesCount}, Drawings-{_drawingsCount}, Total-{_totalCount}");

            _IndicateCurrentProcess(Resources.ExtractingFilesFormat(_totalCount),
                ProcessingStatus.Running);

            Progress.Max = _totalCount;

            // Must come before _ProcessExtractItems, which uses each tool's ItemCount as
            // ProgressItem.Max and to compute SuccessCount.
            _SetItemCount(extractRequestId);

            ProgressStarted = true;
        }

        private void _SetItemCount(long extractRequestId)
        {
            foreach (var tool in SelectedTools)
                tool.ItemCount = _extractsRepository.GetToolItemCount(extractRequestId, tool.ToolTypeId);
        }

        /// <summary>
        /// SuccessCount is the tool's original ItemCount minus what the repository still holds for
        /// it, e.g. 10 items with 2 left give 8.
        /// </summary>
        private void _SetSuccessCount(long extractRequestId)
        {
            foreach (var tool in SelectedTools)
                tool.SuccessCount =
                    tool.ItemCount - _extractsRepository.GetToolItemCount(extractRequestId, tool.ToolTypeId);
        }

        /// <summary>
        /// Unlike _SetProgressAndTitle, this re-queries the repository and leaves the shared count
        /// fields untouched.
        /// </summary>
        private int _GetExtractItemsCount(long extractRequestId)
        {
            return _extractsRepository.GetAttachmentsCount(extractRequestId) +
                   _extractsRepository.GetTemplatesCount(extractRequestId) +
                   _extractsRepository.GetDrawingsCount(extractRequestId);
        }

        private async Task _ProcessExtractItems(Container container, long extractRequestId)
        {
            FilenameHelper.Reset();
            // Every tool uses the same number of rounds, derived from the total across all tools.
            var maxIterations = _totalCount / MaxDownloads + 1;
            foreach (var tool in SelectedTools)
            {
                CurrentTool = tool;
                ProgressItem.Reset();
                ProgressItem.Text = $"{Resources.DownloadingFilesFor} " + CurrentTool.Name;
                ProgressItem.Max = CurrentTool.ItemCount;
                // Each round asks for about 1/maxIterations of each kind plus one, filtered by the
                // tool's type id. For example, 200 attachments over 1 round request a limit of
                // 201.
                for (var i = 0; i < maxIterations; i++)
                    await _QueueAndProcessExtracts(container,
                        _extractsRepository.GetAttachments(extractRequestId, tool.ToolTypeId,
                            _attachmentsCount / maxIterations + 1),
                        _extractsRepository.GetTemplates(extractRequestId, tool.ToolTypeId,
                            _templatesCount / maxIterations + 1),
                        _extractsRepository.GetDrawings(extractRequestId, tool.ToolTypeId,
                            _drawingsCount / maxIterations + 1)
                    ).ConfigureAwait(false);

                // Success here is ItemCount minus the repository's failure count for the tool;
                // retry rounds later recompute it through _SetSuccessCount.
                CurrentTool.SuccessCount =
                    CurrentTool.ItemCount - _extractsRepository.GetFailuresCount(extractRequestId, tool.ToolTypeId);
                CurrentTool.IsExtracted = true;
            }
        }

        private async Task _QueueAndProcessExtracts(Container container, IEnumerable<AttachmentInfo> attachments,
            IEnumerable<TemplateInfo> templates, IEnumerable<DrawingInfo> drawings)
        {
            // Processors are resolved on every call, so each batch and each retry round gets
            // whatever instance the container's registration yields.
            var ecrionProcessor = container.GetInstance<EcrionProcessor>();
            var attachmentProcessor = container.GetInstance<AttachmentProcessor>();
            var drawingProcessor = container.GetInstance<DrawingProcessor>();

            // All items are queued before any processing task is created.
            foreach (var attachment in attachments)
                await attachmentProcessor.EnqueueAsync(attachment).ConfigureAwait(false);

            foreach (var template in templates)
                await ecrionProcessor.EnqueueAsync(template).ConfigureAwait(false);

            foreach (var drawing in drawings)
                await drawingProcessor.EnqueueAsync(drawing).ConfigureAwait(false);

            // These Select calls are lazy, so no ProcessAsync starts until Task.WhenAll enumerates
            // the sequence below, after CompleteAdding on all three queues. Each Task.WhenAll
            // finishes its group before the next group's workers are created. Templates,
            // attachments and drawings are therefore processed one kind after another, each with
            // one worker per processor core.
            var ecrionTasks =
                Enumerable.Range(1, Environment.ProcessorCount).Select(_ =>
                    ecrionProcessor.ProcessAsync(TaskDoneProgress, TaskItemDoneProgress));
            var attachmentsTask =
                Enumerable.Range(1, Environment.ProcessorCount).Select(_ =>
                    attachmentProcessor.ProcessAsync(TaskDoneProgress, TaskItemDoneProgress));
            var drawingsTask =
                Enumerable.Range(1, Environment.ProcessorCount).Select(_ =>
                    drawingProcessor.ProcessAsync(TaskDoneProgress, TaskItemDoneProgress));

            ecrionProcessor.CompleteAdding();
            attachmentProcessor.CompleteAdding();
            drawingProcessor.CompleteAdding();

            await Task.WhenAll(ecrionTasks).ConfigureAwait(false);
            await Task.WhenAll(attachmentsTask).ConfigureAwait(false);
            await Task.WhenAll(drawingsTask).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches every remaining item for the request, with no tool filter or limit, and
        /// reprocesses them. With nothing left it returns early, leaving ProgressItem reset.
        /// </summary>
        private async Task _RetryFailures(long extractRequestId)
        {
            ProgressItem.Reset();
            var attachments = _extractsRepository.GetAttachments(extractRequestId);
            var templates = _extractsRepository.GetTemplates(extractRequestId);
            var drawings = _extractsRepository.GetDrawings(extractRequestId);
            var count = attachments.Count + templates.Count + drawings.Count;
            if (count == 0) return;

            ProgressItem.Text = $"{Resources.RetryFailedFileDownloads}";
            ProgressItem.Max = count;
            ErrorLogger.LogInfo($"Retry items count-{count}," +
                                $"Attachments-{attachments.Count}," +
                                $"Templates-{templates.Count}," +
                                $"Drawings-{drawings.Count}");

            await _QueueAndProcessExtracts(_container,
                attachments,
                templates,
                drawings
            ).ConfigureAwait(false);

            // Recomputes every tool's SuccessCount from what is left after this round.
            _SetSuccessCount(extractRequestId);
        }
    }
}

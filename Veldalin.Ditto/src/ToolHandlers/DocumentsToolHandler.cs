/*
 * Extracts every project document by walking the project folder tree depth first. It inserts one
 * extract row per file, holding the newest version's URL and a sanitized name, under a directory
 * path that mirrors the folder nesting. Each folder's files are handled before its child folders,
 * and each child is fetched with its own API call before the walk recurses into it. The
 * _recordCount field is shared by the whole recursive walk to number progress reports. Failures
 * other than cancellation are logged and swallowed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Models;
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
    public class DocumentsToolHandler : BaseToolHandler<DocumentsVm>
    {
        private readonly AnalyticsService _analyticsService;
        /// <summary>
        /// This is the running count of files inserted during the current ExecuteAsync run. It is
        /// reset at the start of each run and drives the progress reports.
        /// </summary>
        private int _recordCount;

        public DocumentsToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AnalyticsService analyticsService, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper) :
            base(client, errorLogger, extractsRepository, apiGatekeeper)
        {
            _analyticsService = analyticsService;
        }

        public override async Task ExecuteAsync(DocumentsVm toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId,
            CancellationToken cancellationToken, IProgress<PagedProgress> progress)
        {
            // Handlers for unselected tools return without calling the API or touching the
            // repository.
            if (!toolVm.IsSelected)
            {
                return;
            }

            _recordCount = 0;
            var toolDirectory = $"{outputDirectory}\\{toolVm.ToolDirectory}";

            try
            {
                // The analytics event spans the whole folder walk, and num_entities is added to it
                // before the using block ends.
                using (var requestEvent = _analyticsService.TimeAndTrackEvent(companyId, projectId,
                    "ux.windows.ditto.ecrion_template.retrieved",
                    ("tool_name", toolVm.Name), ("tool_handler", GetType().Name), ("Extract_Request_Id", extractRequestId)))
                {
                    // The root folder's files are written directly into the tool directory,
                    // because a folder without a ParentId adds no path segment.
                    var rootFolderResult = await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.ProjectFolders.ShowRootFolderAsync(projectId)).ConfigureAwait(false);
                    await _ProcessFoldersAndFiles(extractRequestId, toolVm.ToolTypeId, companyId, projectId, toolDirectory, rootFolderResult.ResponseObject, progress)
                        .ConfigureAwait(false);

                    // The entity count comes from the repository rows for this request and tool
                    // type, not from _recordCount.
                    requestEvent.AddProperty("num_entities", ExtractsRepository.GetToolItemCount(extractRequestId, toolVm.ToolTypeId));
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so a cancelled run propagates to the caller instead of
                // being logged as a document error.
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure is logged under a user-visible message and swallowed, so
                // ExecuteAsync still completes normally.
                var userVisibleError = Resources.ErrorProcessingDocuments;
                await ErrorLogger.LogError(userVisibleError, toolVm.Name);
                BugsnagHelper.Error(exception, ("Method", "DocumentsToolHandler.ExecuteAsync"), ("Tool", toolVm.Name), ("User Visible Error", userVisibleError));
            }
        }

        private async Task _ProcessFoldersAndFiles(long extractRequestId, long toolTypeId, long companyId, long projectId, string baseDirectory, Folder baseFolder, IProgress<PagedProgress> progress)
        {
            // Cancellation here is driven by GlobalCancellation, checked once per folder before
            // its files are processed.
            GlobalCancellation.Token.ThrowIfCancellationRequested();

            _ProcessFilesFromFolder(extractRequestId, toolTypeId, companyId, projectId, baseDirectory, baseFolder, progress);

            if (!baseFolder.HasChildren)
            {
                return;
            }

            // Child folders are processed one after another, each awaited before the next, so API
            // calls never overlap.
            foreach (var childFolder in baseFolder.Folders)
            {
                var folderDirectory = _GetNewFolderDirectory(baseDirectory, childFolder);
                var result = await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.ProjectFolders.ShowAsync(projectId, childFolder.Id)).ConfigureAwait(false);

                await _ProcessFoldersAndFiles(extractRequestId, toolTypeId, companyId, projectId, folderDirectory, result.ResponseObject, progress).ConfigureAwait(false);
            }
        }

        private void _ProcessFilesFromFolder(long extractRequestId, long toolTypeId, long companyId, long projectId, string baseDirectory, Folder rootFolder, IProgress<PagedProgress> progress)
        {
            foreach (var file in rootFolder.Files)
            {
                GlobalCancellation.Token.ThrowIfCancellationRequested();
                // Only the first entry in FileVersions is extracted. A file with no versions is
                // skipped and does not advance the progress count.
                var recentFileVersion = file.FileVersions.FirstOrDefault();

                if (!(recentFileVersion is null))
                {
                    ExtractsRepository.Insert(extractRequestId, toolTypeId, companyId, projectId, recentFileVersion.ProstoreFile.Url, _ToPathSegment(recentFileVersion.ProstoreFile.Filename), baseDirectory);
                    // The count is pre-incremented, so the first inserted file reports 1.
                    progress.Report(new PagedProgress(0, ++_recordCount, TimeSpan.Zero));
                }
            }
        }

        /// <summary>
        /// A folder with a parent gets its trimmed, sanitized name appended. For example, base
        /// "out\Docs" with a child named " Plans " gives "out\Docs\Plans".
        /// </summary>
        private string _GetNewFolderDirectory(string baseDirectory, Folder rootFolder)
        {
            return rootFolder.ParentId.HasValue
                ? $"{baseDirectory}\\{_ToPathSegment(rootFolder.Name.Trim())}"
                : baseDirectory;
        }

        /// <summary>
        /// Each invalid file-name character becomes "_", so "A:B|C" gives "A_B_C". If the result is
        /// only dots and whitespace, such as "..", the dots become underscores, giving "__", which
        /// keeps the segment from meaning the current or parent directory. A null or empty name is
        /// returned unchanged.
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

/*
 * Lists a project's photo albums, pages through each album's photos 1000 at a time, and stores one
 * extract row per photo with its full URL, an id-prefixed file name and the album folder. An error
 * while paging one album is logged, and processing moves on to the next album. Other errors,
 * including a failure to list the albums, are logged and end the tool. Cancellation exceptions are
 * never caught here. At the end, the number of rows stored for this request and tool is added to
 * the analytics event.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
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
    /// Queues every photo of each album into a folder named after the album, paged 1000 at a time.
    /// </summary>
    public class PhotosToolHandler : BaseToolHandler<PhotosVm>
    {
        private const int DEFAULT_PAGE_SIZE = 1000;
        private readonly AnalyticsService _analyticsService;

        public PhotosToolHandler(IVeldalinClient client, AnalyticsService analyticsService, IErrorLogger errorLogger, IExtractsRepository extractsRepository,
            IApiGatekeeper apiGatekeeper) : base(client, errorLogger, extractsRepository, apiGatekeeper)
        {
            _analyticsService = analyticsService;
        }

        public override async Task ExecuteAsync(PhotosVm toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId,
            CancellationToken cancellationToken, IProgress<PagedProgress> progress)
        {
            if (!toolVm.IsSelected)
            {
                return;
            }

            // This is built once before the try, so every album folder below shares this root.
            var toolDirectory = $"{outputDirectory}\\{toolVm.ToolDirectory}";

            string albumDirectory;
            try
            {
                using (var eventTracker = _analyticsService.TimeAndTrackEvent(companyId, projectId, "ux.windows.ditto.ecrion_template.retrieved",
                    ("tool_name", toolVm.Name), ("tool_handler", GetType().Name), ("Extract_Request_Id", extractRequestId)))
                {
                    var result = await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.Albums.ListAsync(projectId)).ConfigureAwait(false);

                    foreach (var album in result.ResponseObject)
                    {
                        GlobalCancellation.Token.ThrowIfCancellationRequested();

                        // Albums without an id cannot be listed and are skipped without logging.
                        if (album.Id.HasValue)
                        {
                            // Album names are trimmed before sanitizing, so leading and trailing
                            // spaces never reach the folder name. A null name throws here, outside
                            // the per-album try, so the outer catch ends the whole tool.
                            albumDirectory = $"{toolDirectory}\\{_ToPathSegment(album.Name.Trim())}";

                            try
                            {
                                var iteration = 0;
                                int totalRecords;

                                do
                                {
                                    iteration++;
                                    // Pages start at 1. With 2300 photos, pages 1, 2 and 3 are
                                    // requested, and the loop stops when 2300 - 3000 is not
                                    // positive.
                                    var photoResult = await ApiGatekeeper.ExecuteApiAsync(() => VeldalinClient.Photos.ListAsync(projectId, album.Id.Value, iteration, DEFAULT_PAGE_SIZE, cancellationToken)).ConfigureAwait(false);
                                    var photos = photoResult.ResponseObject;
                                    totalRecords = photoResult.TotalRecords;

                                    foreach (var photo in photos)
                                    {
                                        GlobalCancellation.Token.ThrowIfCancellationRequested();

                                        // The id prefix keeps photos with the same name in one
                                        // album from producing the same file name.
                                        var filenameNoExtension = _ToPathSegment($"{photo.Id}_{photo.Name}");
                                        // No extension is added here. Photo 42 named "a/b.jpg" is
                                        // stored as "42_a_b.jpg".
                                        ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId, photo.FullUrl, filenameNoExtension, albumDirectory);
                                    }
                                } while (totalRecords - iteration * DEFAULT_PAGE_SIZE > 0);
                            }
                            catch (Exception apiException) when (!(apiException is OperationCanceledException))
                            {
                                // Only this album is abandoned: rows from its earlier pages
                                // remain, and the loop continues with the next album.
                                var userVisibleError = Resources.ErrorProcessingPhotosFormat(album.Name);
                                await ErrorLogger.LogError(userVisibleError, toolVm.Name);
                                BugsnagHelper.Error(apiException, ("Method", "PhotosToolHandler.ExecuteAsync"), ("Tool", toolVm.Name), ("User Visible Error", userVisibleError));
                                continue;
                            }
                        }
                    }

                    // This is counted after every album from the rows stored for this request and
                    // tool type, so it includes albums that failed partway.
                    eventTracker.AddProperty("num_entities", ExtractsRepository.GetToolItemCount(extractRequestId, toolVm.ToolTypeId));
                }
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                // The local variable is reused to hold the error message.
                albumDirectory = Resources.ErrorProcessingAlbums;
                await ErrorLogger.LogError(albumDirectory, toolVm.Name);
                BugsnagHelper.Error(e, ("Method", "PhotosToolHandler.ExecuteAsync"), ("Tool", toolVm.Name), ("User Visible Error", albumDirectory));
            }
        }

        /// <summary>
        /// Each invalid file-name character becomes "_", a name made only of dots and spaces such
        /// as ".." becomes "__", and null or empty input passes through unchanged.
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

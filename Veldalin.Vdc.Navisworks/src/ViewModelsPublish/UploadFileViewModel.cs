/*
 * Exports the active Navisworks document to a temporary NWD file, uploads it, and then registers
 * it with the Veldalin API as a new model revision. Entering the UploadFile pane view starts the
 * work. If the file is at or over the size limit, it is not uploaded. A failed upload gets one
 * retry. A successful upload triggers a chain of posts: file upload record, revision, viewpoint
 * associations, revision plans, home viewpoint association and file extraction. Each post's result
 * arrives in the next On... method, and each of those drops the result unless the pane is still on
 * UploadFile. Navigation data must arrive through ModelViewChange before ViewChangePublishPane
 * switches to UploadFile, because the whole chain reads it.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    public class UploadFileViewModel : BaseViewModel, IOnPostBimModelRevisionPlans, ISubscriber, IOnPostBimModelRevisionViewpointsAssociation, IOnPostBimViewpointAssociation,
          IModelViewChange, IViewChangePublishPane
    {
        #region Private Variables
        /// <summary>
        /// View to return to on cancel, on "Got it" or after an error; it is taken from the
        /// NavigatingFrom of the ModelViewChange that led here.
        /// </summary>
        private PublishPaneView _navigatedFromView;
        /// <summary>
        /// Last view reported by ViewChangePublishPane; callbacks compare against it so responses
        /// that arrive after the user left the upload view are ignored.
        /// </summary>
        private PublishPaneView _currentView;
        private bool _isUploadCanceled;
        /// <summary>
        /// Publish choices (model, status, boundaries, rotation, viewpoints, plans, home viewpoint)
        /// read throughout the post chain.
        /// </summary>
        private CreateViewNavigationParameter _navigationParameter;
        /// <summary>
        /// Upload record returned by PostBimFileUploadAsync; its Id is needed later for the file
        /// extraction post.
        /// </summary>
        private BimFileUpload _bimFileUpload;
        /// <summary>
        /// Revision created by CreateUnpublishedRevision; its Id links viewpoints, plans and the
        /// extraction to it.
        /// </summary>
        private BimModelRevision _currentRevision;
        private readonly IAnalyticsHelper _analyticsHelper;
        /// <summary>
        /// Path of the most recent upload attempt; a callback for any other path is treated as
        /// canceled.
        /// </summary>
        private string _activeUploadPath;

        /// <summary>
        /// Compared as _numRetries++ &lt; MaxRetries, so a value of 1 allows one retry, two
        /// attempts in all.
        /// </summary>
        private const int MaxRetries = 1;
        /// <summary>
        /// Limit in megabytes, matching _fileSize; 5120 MB is the 5 GB named on IsLargeFile, and a
        /// file of exactly 5120 MB is already rejected.
        /// </summary>
        private const int FileSizeLimit = 5120;
        #endregion
        #region Public

        #region Commands
        public RelayCommand CancelClick { get; }
        public RelayCommand GotItClick { get; }
        #endregion
        #region Properties

        /// <summary>
        /// Error footer built once and reused; its message is filled in by
        /// ShowErrorAndNavigateToPublish each time it is shown.
        /// </summary>
        private readonly FooterItemViewModel _uploadFailed;
        /// <summary>
        /// Info footer shown while a retry waits; it is removed on success, on final failure, or
        /// when a cancel is noticed after the wait.
        /// </summary>
        private readonly FooterItemViewModel _uploadRetry;
        /// <summary>
        /// Reset to zero on each entry into the upload view and incremented only by
        /// OnUploadFailure.
        /// </summary>
        private int _numRetries;
        /// <summary>
        /// Published file size in megabytes, also reported to analytics as input_file_size; zero
        /// when the publish produced no file.
        /// </summary>
        private long _fileSize;

        /// <summary>
        /// Indicate that the size of model file is greater than 5GB
        /// </summary>
        private bool _isLargeFile;
        /// <summary>
        /// Set by UploadFile; true means the file was deleted without uploading and the user must
        /// acknowledge through GotItClick.
        /// </summary>
        public bool IsLargeFile
        {
            get => _isLargeFile;
            set => SetField(ref _isLargeFile, value);
        }

        private string _largeFileMessage;

        /// <summary>
        /// The message that describes the size of the model file compared to the limit
        /// </summary>
        public string LargeFileMessage
        {
            get => _largeFileMessage;
            set => SetField(ref _largeFileMessage, value);
        }

        private string _uploadMessage;

        /// <summary>
        /// Message shown while the model file is being uploaded
        /// </summary>
        public string UploadMessage
        {
            get => _uploadMessage;
            set => SetField(ref _uploadMessage, value);
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Both footer items are created here once; each one's Action publishes its own removal.
        /// </summary>
        public UploadFileViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IAnalyticsHelper analyticsHelper) : base(lazyLoader, logger)
        {
            _analyticsHelper = analyticsHelper;
            CancelClick = new RelayCommand(_ => OnCancelClick());
            GotItClick = new RelayCommand(_ => OnGotItClick());

            _uploadFailed = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = string.Empty,
                ButtonText = "x",
                Action = OnDismissUploadFailed
            };

            _uploadRetry = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Info,
                Message = Resources.FileUploadRetry,
                ButtonText = "x",
                Action = OnDismissUploadRetry
            };
        }
        #endregion

        #endregion
        #region Public Functions
        /// <summary>
        /// First callback of the post chain; CreateUnpublishedRevision also calls it directly with
        /// true when there are no viewpoints to link. On success it builds one plan link per
        /// selected plan, all pointing at the current revision.
        /// </summary>
        public void OnPostBimModelRevisionViewpointsAssociation(bool success)
        {
            if (_currentView != PublishPaneView.UploadFile)
            {
                return;
            }

            if (!success)
            {
                ShowErrorAndNavigateToPublish("PostBimModelRevisionViewpointsAssociation failed");
                return;
            }

            _logger.Verbose("PostBimModelRevisionViewpointsAssociation association POST successful. POSTing model revision plans.");

            var bimModelRevisionPlans = new List<BimModelRevisionPlan>();

            foreach (var bimPlanItemViewModel in _navigationParameter.Plans)
            {
                bimModelRevisionPlans.Add(new BimModelRevisionPlan
                {
                    BimModelRevisionId = _currentRevision.Id,
                    BimPlanId = bimPlanItemViewModel.Id
                });
            }

            var bimModelRevisionPlansMediator = new BimModelRevisionPlansMediator();

            bimModelRevisionPlansMediator.PostBimModelRevisionPlans(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, bimModelRevisionPlans.ToArray(), new[] { GetType() });
        }

        /// <summary>
        /// On success, links the home viewpoint to the revision as the primary item; the result
        /// comes back to OnPostBimViewpointAssociation.
        /// </summary>
        public void OnPostBimModelRevisionPlans(BimModelRevisionPlan[] bimModelRevisionPlans, bool success)
        {
            if (_currentView != PublishPaneView.UploadFile)
            {
                return;
            }

            if (!success)
            {
                ShowErrorAndNavigateToPublish("PostBimModelRevisionPlans failed");
                return;
            }

            _logger.Verbose("OnPostBimModelRevisionPlans successful.");

            var veldalinItem = new VeldalinItem
            {
                ItemId = _currentRevision.Id,
                ItemType = "BimModelRevision",
                Primary = true
            };

            var bimViewpointMediator = new BimViewpointsMediator();
            bimViewpointMediator.PostBimViewpointAssociation(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _navigationParameter.HomeViewpoint.Id, veldalinItem, new[] { GetType() });
        }

        /// <summary>
        /// Final step of the chain. It is async void, so exceptions are not seen by the caller. On
        /// success it reloads the model list so the new revision appears, records an analytics
        /// event, and opens the Models pane.
        /// </summary>
        public async void OnPostBimViewpointAssociation(bool success)
        {
            if (_navigationParameter?.HomeViewpoint == null || _currentView != PublishPaneView.UploadFile)
            {
                return;
            }

            if (!success)
            {
                ShowErrorAndNavigateToPublish("PostBimViewpointAssociation failed");
                return;
            }

            _logger.Verbose("OnPostBimViewpointAssociation successful.");

            var bimFileExtractionMediator = new BimFileExtractionsMediator();
            // Requests extraction of the uploaded file for the new revision, using the ids kept
            // from the two earlier posts.
            var result = await bimFileExtractionMediator.PostBimFileExtractionAsync(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimFileUpload.Id, _currentRevision.Id);

            if (result.Success)
            {
                lazyLoader.ClearBimModels();
                lazyLoader.LazyLoadBimModels();
                var fileExtraction = result.Data;

                await _analyticsHelper.TrackEventAsync(lazyLoader.BimFile.CompanyId, AnalyticKeys.Extraction.CreatedKey, new Dictionary<string, object>
                {
                    { "bim_file_extraction_id",  fileExtraction.Id },
                    { "input_file_size",  _fileSize },
                    { "is_new_model", _navigationParameter.IsPublishingNewModel }
                });

                NavigateToModels();
            }
            else
            {
                ShowErrorAndNavigateToPublish("PostBimViewpointAssociation failed");
            }
        }

        /// <summary>
        /// Only messages targeting UploadFile with a CreateViewNavigationParameter change state;
        /// otherwise the previous parameter and return view stay in place.
        /// </summary>
        public void ModelViewChange(ModelViewChangeEventData modelViewChangeEventData)
        {
            if (modelViewChangeEventData.NavigatingTo != PublishPaneView.UploadFile)
            {
                return;
            }

            if (modelViewChangeEventData.Parameter is CreateViewNavigationParameter parameter)
            {
                _navigatedFromView = modelViewChangeEventData.NavigatingFrom;
                _navigationParameter = parameter;
            }
        }

        /// <summary>
        /// Every switch into UploadFile starts a fresh export and upload, so re-entering after a
        /// cancel or error begins again with a new temporary file.
        /// </summary>
        public void ViewChangePublishPane(PublishPaneView paneView)
        {
            _currentView = paneView;
            if (paneView == PublishPaneView.UploadFile)
            {
                _numRetries = 0;
                UploadFile();
            }
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// Posts a revision built from the navigation parameter. Its Id is only known after this
        /// call, so the association posts have to follow it.
        /// </summary>
        private async Task CreateUnpublishedRevision()
        {
            _logger.Verbose("Create unpublished model revision.");

            var bimModelRevision = new BimModelRevision
            {
                BimFileId = lazyLoader.BimFile.Id,
                BimModelId = _navigationParameter.BimModel.Id,
                Suitability = _navigationParameter.Status.InternalName,
                MinBoundary = _navigationParameter.MinBoundary,
                MaxBoundary = _navigationParameter.MaxBoundary,
                Rotation = _navigationParameter.Rotation,
                PublisherName = "nw_publisher",
                PublisherVersion = AppInfo.Version
            };

            var bimModelRevisionsMediator = new BimModelRevisionsMediator();
            var result = await bimModelRevisionsMediator.PostBimModelRevisionAsync(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, bimModelRevision);

            if (result.Success)
            {
                _currentRevision = result.Data;

                // Done after the revision is created because we need its id for the associations post
                // This will trigger the plans and viewpoints with the revision
                if (_navigationParameter.Viewpoints.Count > 0)
                {
                    var associationList = new List<BimModelRevisionViewpointAssociation>();
                    foreach (var viewpoint in _navigationParameter.Viewpoints)
                    {
                        associationList.Add(new BimModelRevisionViewpointAssociation
                        {
                            BimModelRevisionId = _currentRevision.Id,
                            BimViewpointId = viewpoint.Id,
                            Primary = false
                        });
                    }

                    var bimViewpointMediator =
                   new BimViewpointsMediator();

                    bimViewpointMediator.PostBimModelRevisionViewpointsAssociation(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, associationList.ToArray(), new[] { GetType() });
                }
                else
                {
                    // With no viewpoints selected, the association step is skipped by reporting
                    // success straight to the next stage.
                    OnPostBimModelRevisionViewpointsAssociation(true);
                }
            }
            else
            {
                ShowErrorAndNavigateToPublish("PostBimModelRevisionAsync failed");
            }
        }

        /// <summary>
        /// First tells the model list to open its Processing tab, then switches the pane to Models.
        /// </summary>
        private void NavigateToModels()
        {
            // Sent only to ModelsListViewModel, with the tab name as a string parameter.
            PubSub.Instance.Publish(Notification.ModelViewChange, new[]{ typeof(ModelsListViewModel)}, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.Models,
                NavigatingFrom = PublishPaneView.UploadFile,
                Parameter = ModelsListViewModel.TabOptions.Processing.ToString()
            });

            var subscribers = new[] { typeof(PublishMainViewModel), typeof(ModelsListViewModel) };
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, subscribers, PublishPaneView.Models);
        }

        /// <summary>
        /// Returns the pane to the view the user came from and tells the model list that navigation
        /// went to Publish with no parameter.
        /// </summary>
        private void NavigateToPublish()
        {
            var subscribers = new[] { typeof(PublishMainViewModel), typeof(PublishViewModel) };
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, subscribers, _navigatedFromView);
            PubSub.Instance.Publish(Notification.ModelViewChange, new[]{ typeof(ModelsListViewModel)}, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.Publish,
                NavigatingFrom = PublishPaneView.UploadFile,
                Parameter = null
            });
        }

        /// <summary>
        /// The upload in flight is not stopped. When its callbacks run, IsUploadCanceled makes them
        /// skip the API posts, and the temporary file is still deleted.
        /// </summary>
        private void OnCancelClick()
        {
            _isUploadCanceled = true;
            _logger.Verbose("Publish canceled by user");
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView);
        }

        /// <summary>
        /// Used after the large-file message; only logs and returns to the previous view.
        /// </summary>
        private void OnGotItClick()
        {
            _logger.Verbose($"File size {_fileSize} exceeded the limit");
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView);
        }

        private void OnDismissUploadFailed()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploadFailed);
        }

        private void OnDismissUploadRetry()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploadRetry);
        }

        /// <summary>
        /// Also catches stale callbacks. Suppose the user cancels and then enters the upload view
        /// again: the new attempt resets the flag and sets a new GUID path, so a late callback for
        /// the old path still counts as canceled.
        /// </summary>
        private bool IsUploadCanceled(string path)
        {
            return _isUploadCanceled || path != _activeUploadPath;
        }

        /// <summary>
        /// Trace: on the first failure, 0 &lt; 1 holds and _numRetries becomes 1, so after 15
        /// seconds the same file is uploaded again. On the second failure, 1 &lt; 1 fails, so the
        /// file is deleted and the error is shown. When the upload is already canceled, the
        /// short-circuit skips the increment and the else branch cleans up silently.
        /// </summary>
        private async void OnUploadFailure(string failedPath, string message)
        {
            // Retry up to MaxRetries
            if (!IsUploadCanceled(failedPath) && _numRetries++ < MaxRetries)
            {
                PubSub.Instance.Publish(Notification.MessageAddPublish, _uploadRetry);

                // The user may cancel during this wait, so the cancel check is repeated before
                // retrying.
                await Task.Delay(15000);

                if (IsUploadCanceled(failedPath))
                {
                    PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploadRetry);
                    if (File.Exists(failedPath))
                    {
                        File.Delete(failedPath);
                    }
                    return;
                }

                // Retries with the same path, so _activeUploadPath still matches and this
                // attempt's callbacks are accepted.
                UploadToS3(failedPath);
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploadRetry);

                if (File.Exists(failedPath))
                {
                    File.Delete(failedPath);
                }

                // A canceled or superseded upload only cleans up; it shows no error and does not
                // navigate.
                if(!IsUploadCanceled(failedPath))
                {
                    ShowErrorAndNavigateToPublish($"{failedPath} upload failed {message}");
                }
            }
        }

        /// <summary>
        /// Receives the path and the identifier from S3Mediator; the identifier is what gets
        /// registered as the file upload. The temporary file is deleted in every case, and a delete
        /// error is only logged.
        /// </summary>
        private async void OnUploadSuccess(string completedPath, string completedGuid)
        {
            _logger.Verbose($"{completedPath} upload success");
            // The retry notice is removed even when this success comes from the first attempt,
            // when no notice was shown.
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploadRetry);
            if (!IsUploadCanceled(completedPath))
            {
                var bimFileUploadMediator = new BimFileUploadsMediator();
                var result = await bimFileUploadMediator.PostBimFileUploadAsync(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, lazyLoader.BimFile.Id, completedGuid);

                if (result.Success)
                {
                    _bimFileUpload = result.Data;

                    // Awaited so the revision is created only after the upload record exists.
                    await CreateUnpublishedRevision();
                }
                else
                {
                    ShowErrorAndNavigateToPublish("PostBimFileUploadAsync failed");
                }
            }

            try
            {
                File.Delete(completedPath);
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to delete temporary file {completedPath}:", ex);
            }
        }

        /// <summary>
        /// The detailed message goes only to the log; the user sees the generic failure and support
        /// text.
        /// </summary>
        private void ShowErrorAndNavigateToPublish(string message)
        {
            _logger.Verbose(message);
            // The message is assigned again on each call because the footer item is shared by
            // every failure path.
            _uploadFailed.Message = Resources.ErrorFailedToPublish + Resources.ContactVeldalinSupport;
            PubSub.Instance.Publish(Notification.MessageAddPublish, _uploadFailed);
            NavigateToPublish();
        }

        /// <summary>
        /// Publishes to the temp folder under a GUID prefix so every attempt has a distinct path.
        /// For example, "Tower.nwf" becomes "&lt;guid&gt;-Tower.nwf.nwd", while "Tower.NWD" keeps
        /// its extension because the check ignores case.
        /// </summary>
        private void UploadFile()
        {
            string fileName = Guid.NewGuid() + "-" + Path.GetFileName(Application.ActiveDocument.FileName);
            if (!Path.GetExtension(fileName).Equals(".nwd", StringComparison.OrdinalIgnoreCase))
            {
                fileName += ".nwd";
            }

            string filePath = Path.Combine(Path.GetTempPath(), fileName);

            var veldalinCompanyId = lazyLoader.BimFile.CompanyId;
            // The workaround object is started before PublishFile and disposed right after it, so
            // it covers only the export.
            using (new NwdColorWorkaround(Application.ActiveDocument, veldalinCompanyId, _analyticsHelper).Start())
            {
                try
                {
                    var settings = new PublishProperties
                    {
                        AllowResave = true,
                        EmbedDatabaseProperties = true,
                        EmbedTextures = false,
                        PreventObjectPropertyExport = false,
                        PublishDate = DateTime.Now
                    };

                    // A publish exception is only logged. The missing file then gives a size of 0,
                    // which passes the size check, and UploadToS3 reports "Failed to create".
                    Application.ActiveDocument.PublishFile(filePath, settings);
                }
                catch (Exception ex)
                {
                    _logger.Error($"Could not publish {filePath}:", ex);
                }
            }

            _fileSize = File.Exists(filePath) ? new FileInfo(filePath).Length / Helpers.Constants.OneMb : 0; // convert to megabytes

            if (_fileSize < FileSizeLimit)
            {
                // Upload the NWD
                IsLargeFile = false;
                UploadToS3(filePath);
            }
            else
            {
                IsLargeFile = true;
                // The size is shown in gigabytes, for example 6144 MB / 1024.0 = 6.0.
                LargeFileMessage = string.Format(Resources.UploadSizeLimit, (_fileSize / 1024.0f));

                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    _logger.Error($"Failed to delete temporary file {filePath}:", ex);
                }
            }
        }

        /// <summary>
        /// Entry point for the first attempt and for retries; if the file is missing, the upload is
        /// not started and the error path runs instead.
        /// </summary>
        private void UploadToS3(string filePath)
        {
            if (File.Exists(filePath))
            {
                UploadMessage = string.Format(Resources.UploadingFile, _fileSize);

                _logger.Information($"File {filePath} upload, Attempt {_numRetries}, Size {_fileSize:0.##}MB");
                // Both values are set before the upload starts so that this attempt's own
                // callbacks pass IsUploadCanceled.
                _activeUploadPath = filePath;
                _isUploadCanceled = false;
                S3Mediator uploadAPIMediator = new S3Mediator();
                // Completion is reported asynchronously to OnUploadSuccess or OnUploadFailure with
                // this filePath, which is how those methods match results to the active attempt.
                uploadAPIMediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, filePath, "application/vnd.nwd", Path.GetFileName(filePath), OnUploadSuccess, OnUploadFailure);
            }
            else
            {
                ShowErrorAndNavigateToPublish("Failed to create " + filePath);
            }
        }
        #endregion
    }
}

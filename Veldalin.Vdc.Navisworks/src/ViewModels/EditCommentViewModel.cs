#region using

using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.IO;
using System.Collections.Generic;

#endregion

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    using Properties = Veldalin.Vdc.Utilities.Properties;

    /// <summary>
    /// Passively handle what the user sees in order to handle what's being sent.
    /// </summary>
    internal class EditCommentViewModel : BaseViewModel,
        IViewChange,
        ISubscriber,
        IOnPatchComment,
        IOnPostBimViewpoint,
        IOnPostBimViewpointAssociation,
        IOnDeleteBimViewpointAssociation,
        IOnUploadPath,
        IEditActivity

    {
        private readonly FooterItemViewModel _failedActivityUpdate;
        /// <summary>
        /// This copy is restored by Cancel. It starts with empty parts until EditActivity sets it.
        /// </summary>
        private MentionableComment _originalMentionableComment = new MentionableComment([]);
        private BimViewpoint _bimViewpoint;
        private PluginView _currentView;
        private string _originalCommentBody;
        private System.Windows.Threading.DispatcherTimer _debounceTimer;
        private string _commentBody = string.Empty;
        private MentionableComment _mentionableComment = new MentionableComment([]);
        private ActivityComment _currentComment;
        private bool _showInstructions;
        private bool _showSpinner;
        private bool _showButtonSpinner;
        private string _snapshotButtonText;
        private bool _updateButtonEnabled;
        private string _pathSnapshot;

        /// <summary>
        /// Command to handle when the Update button is clicked
        /// </summary>
        public RelayCommand UpdateClick { get; }

        /// <summary>
        /// Command to handle when the Cancel button is clicked
        /// </summary>
        public RelayCommand CancelClick { get; }

        /// <summary>
        /// Command to handle when the Snapshot button is clicked
        /// </summary>
        public RelayCommand SnapshotClick { get; }

        /// <summary>
        /// The users that are available to be mentioned, based on the current Bim File in Navisworks
        /// </summary>
        public ObservableCollection<VeldalinUser> MentionableUsers => lazyLoader.MentionableUsers;

        /// <summary>
        /// Toggle to show a set of instructions for the Add Markup function
        /// </summary>
        public bool ShowInstructions
        {
            get => _showInstructions;

            set
            {
                SetField(ref _showInstructions, value, nameof(ShowInstructions));
            }
        }

        /// <summary>
        /// Toggle to show a spinner during the Add Markup function
        /// </summary>
        public bool ShowSpinner
        {
            get => _showSpinner;

            set
            {
                SetField(ref _showSpinner, value, nameof(ShowSpinner));
            }
        }

        /// <summary>
        /// Toggle to show a button spinner during the Update function
        /// </summary>
        public bool ShowButtonSpinner
        {
            get => _showButtonSpinner;

            set
            {
                SetField(ref _showButtonSpinner, value, nameof(ShowButtonSpinner));
            }
        }

        /// <summary>
        /// Toggle to see whether to display the Add or Remove Markup function
        /// </summary>
        public string SnapshotButtonText
        {
            get => _snapshotButtonText;

            set
            {
                SetField(ref _snapshotButtonText, value, nameof(SnapshotButtonText));
            }
        }

        /// <summary>
        /// Toggle to see whether the Update button is active or inactive
        /// </summary>
        public bool UpdateButtonEnabled
        {
            get => _updateButtonEnabled;

            set
            {
                SetField(ref _updateButtonEnabled, value, nameof(UpdateButtonEnabled));
            }
        }

        /// <summary>
        /// The string form of the user's currently editable Comment Body
        /// </summary>
        public string CommentBody
        {
            get => _commentBody;

            set
            {
                // there is an occasional need to update the comment outside the scope of the user input which
                // would cause this function to trigger twice and that's unnecessary in this use case
                if (_commentBody != value)
                {
                    SetField(ref _commentBody, value, nameof(CommentBody));
                    ValidateUpdateComment();
                }
            }
        }

        /// <summary>
        /// The MentionableComment format the user's currently editable Comment Body
        /// </summary>
        public MentionableComment MentionableComment
        {
            get => _mentionableComment;

            set
            {
                SetField(ref _mentionableComment, value, nameof(MentionableComment));
                ValidateUpdateComment();
            }
        }

        /// <summary>
        /// The path of the snapshot to use when uploading the the selection snapshot to Veldalin
        /// </summary>
        public string PathSnapshot
        {
            get => _pathSnapshot;

            set
            {
                _pathSnapshot = value;
                NotifyPropertyChanged(nameof(PathSnapshot));
            }
        }

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="lazyLoader"></param>
        /// <param name="logger"></param>
        public EditCommentViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            _failedActivityUpdate = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Properties.Resources.ErrorUpdateComment,
                ButtonText = Properties.Resources.Dismiss,
                Action = OnDismissFailedUpdateComment
            };

            UpdateClick = new RelayCommand(_ => OnUpdateClick(),
                _ => UpdateButtonEnabled);

            CancelClick = new RelayCommand(_ => OnCancelClick());

            SnapshotClick = new RelayCommand(_ => OnSnapshotClick());

            UpdateButtonEnabled = false;

            ShowButtonSpinner = false;

            ShowInstructions = false;

            SnapshotButtonText = Properties.Resources.Add;

            // Register for when the MentionableUsers list is changed.
            lazyLoader.MentionableUsers.CollectionChanged += MentionableUsers_CollectionChanged;
        }

        /// <summary>
        /// Sends notification that the MentionableUsers collection has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MentionableUsers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(MentionableUsers));
        }

        /// <summary>
        /// Handle removing the message when it is dismissed
        /// </summary>
        private void OnDismissFailedUpdateComment()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _failedActivityUpdate);
        }

        /// <summary>
        /// Handle the logic when the user clicks the markup button
        /// </summary>
        private void OnSnapshotClick()
        {
            // The button label doubles as the state. "Remove" means a snapshot is attached, "Add"
            // means none.
            if (SnapshotButtonText == Properties.Resources.Remove)
            {
                PathSnapshot = null;
                SnapshotButtonText = Properties.Resources.Add;

                // Viewpoint tracking stops once the snapshot is removed, so later camera moves no
                // longer retake it.
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
                Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;
            }
            else if (SnapshotButtonText == Properties.Resources.Add)
            {
                ShowInstructions = true;
                // Each snapshot gets a fresh temp file name, so it can never equal a server URL
                // (see 294), and OnUploadPath can match its own upload by path.
                PathSnapshot = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                TakeSnapshot();

                // While a snapshot is attached, every camera change or document transaction
                // retakes it through the debounce timer.
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed += OnViewpointChanged;
                Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded += OnViewpointChanged;

                SnapshotButtonText = Properties.Resources.Remove;
            }

            // Toggling the snapshot can enable Update even with an empty body.
            ValidateUpdateComment();
        }

        /// <summary>
        /// Handle the logic when the user clicks the Update button
        /// </summary>
        private void OnUpdateClick()
        {
            // The flag is checked again here because the command can still be executed directly.
            if (!UpdateButtonEnabled)
                return;

            // The button is disabled first so a second click cannot start another request chain.
            // It is enabled again in OnPatchComment.
            UpdateButtonEnabled = false;
            ShowButtonSpinner = true;

            _currentComment.Details.MentionableComment = MentionableComment;

            // The body sent and shown is always rebuilt from the mention parts, not taken from the
            // CommentBody text.
            _currentComment.Details.Body = MentionableComment.ConvertToCommentBody();

            if (_currentComment.Details.Viewpoints.Count == 0)
            {
                if (PathSnapshot == null)
                {
                    // With no viewpoint before and none now, there is nothing to upload or unlink,
                    // so the chain goes straight to the comment patch.
                    OnPostBimViewpointAssociation(true);
                }
                else
                {
                    S3Mediator mediator = new S3Mediator();
                    // This starts the chain upload, then OnUploadPath, PostBimViewpoint,
                    // OnPostBimViewpoint, association, and finally the comment patch.
                    mediator.UploadPath(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, PathSnapshot, "image/png", "snapshot.png");
                }
            }
            else if (_currentComment.Details.Viewpoints[0].Snapshot.Url != PathSnapshot)
            {
                VeldalinItem veldalinItem = new VeldalinItem
                {
                    ItemId = _currentComment.Details.Id,
                    ItemType = "Comment"
                };

                BimViewpointsMediator bimViewpointsMediator = new BimViewpointsMediator();
                bimViewpointsMediator.DeleteBimViewpointAssociation(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _currentComment.Details.Viewpoints[0].Id, veldalinItem);
            }
            else
            {
                // The snapshot URL is unchanged, so only the comment itself may need patching.
                OnPostBimViewpointAssociation(true);
            }
        }

        /// <summary>
        /// Handle the user's interaction when clicking Cancel.
        /// </summary>
        private void OnCancelClick()
        {
            // The parts are assigned on the same instance, so the setter and its notification
            // never run. The explicit notification makes bindings refresh.
            MentionableComment.FullCommentPartList = _originalMentionableComment.FullCommentPartList;
            NotifyPropertyChanged(nameof(MentionableComment));
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
        }

        /// <summary>
        /// Intended to handle any member variable reseting when the user leaves the Edit Comment UI
        /// </summary>
        /// <param name="view"></param>
        public void ViewChange(PluginView view)
        {
            // The view is stored so that mediator callbacks can check that this view is still
            // active.
            _currentView = view;
            if (view == PluginView.EditComment)
            {
                _debounceTimer = NavisworksViews.GetDebounceTimer();
                // The tick handler is attached each time the Edit Comment view is entered.
                _debounceTimer.Tick += DebounceComplete;
            }
            else
            {
                // Leaving the view drops all edit state and stops snapshot tracking, so the next
                // EditActivity starts empty.
                MentionableComment = new MentionableComment([]);
                CommentBody = null;
                _currentComment = null;
                _bimViewpoint = null;
                PathSnapshot = null;
                _debounceTimer?.Stop();
                ShowSpinner = false;
                ShowButtonSpinner = false;
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
                Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;
            }
        }

        /// <summary>
        /// Update the comment in the Details view to use the newly updated comment
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="success"></param>
        public void OnPatchComment(VeldalinComment comment, bool success)
        {
            if (_currentView != PluginView.EditComment)
                return;

            if (!success || comment == null)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityUpdate);
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
                return;
            }
            // The body comes from the server result, or from the local comment when the PATCH was
            // skipped.
            _currentComment.Details.Body = comment.Body;

            // Set only when a viewpoint was built or posted during this update. After a plain text
            // edit, the existing viewpoints are kept.
            if (_bimViewpoint != null)
            {
                // Copy BimViewpoint without Issues to avoid infinite loop of circular reference
                BimViewpoint newBimViewpoint = new BimViewpoint
                {
                    BimFileId = _bimViewpoint.BimFileId,
                    CameraData = _bimViewpoint.CameraData,
                    CreatedAt = _bimViewpoint.CreatedAt,
                    Id = _bimViewpoint.Id,
                    RedlinesData = _bimViewpoint.RedlinesData,
                    SectionsData = _bimViewpoint.SectionsData,
                    Snapshot = new BimViewpointSnapshot
                    {
                        Id = _bimViewpoint.Snapshot.Id,
                        Name = _bimViewpoint.Snapshot.Name,
                        Url = _bimViewpoint.Snapshot.Url,
                    },
                    UpdatedAt = _bimViewpoint.UpdatedAt,
                };
                _currentComment.Details.HasViewpoints = true;
                _currentComment.Details.Viewpoints = new List<BimViewpoint>{newBimViewpoint};
            }

            // Set activity as awaiting load so we can show the loader footer
            _currentComment.IsAwaitingLoad = true;
            // The button is enabled again here, at the end of a successful chain.
            UpdateButtonEnabled = true;
            ShowButtonSpinner = false;
            // The updated comment is handed back to the activity list before returning to Details.
            PubSub.Instance.Publish(Notification.AddActivity, _currentComment);
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
        }

        /// <summary>
        /// Interface to receive the ActivityComment that will be updated by this class.
        /// </summary>
        public void EditActivity(VeldalinActivity activity)
        {
            // Handlers from an earlier edit are removed first, so they cannot stack when the Add
            // button subscribes again.
            Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
            Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;

            // The activity must be an ActivityComment. Any other type leaves _currentComment null,
            // and the next line throws.
            _currentComment = activity as ActivityComment;
            _originalCommentBody = _currentComment.Details.MentionableComment.ConvertToCommentBody();
            // A separate copy is kept because the next line hands the live object to the editor,
            // and edits change it in place. Cancel restores from this copy.
            _originalMentionableComment = new MentionableComment(_currentComment.Details.MentionableComment);
            // MentionableComment is set before CommentBody so that the validation triggered by the
            // body setter already sees this comment's parts.
            MentionableComment = _currentComment.Details.MentionableComment;
            if (_currentComment.Details.Viewpoints.Count > 0)
            {
                // Holding the server URL here is what lets OnUpdateClick tell an untouched
                // snapshot (equal URL) from a removed or retaken one.
                PathSnapshot = _currentComment.Details.Viewpoints[0].Snapshot.Url;
                SnapshotButtonText = Properties.Resources.Remove;
            }
            else
            {
                SnapshotButtonText = Properties.Resources.Add;
            }
            CommentBody = _currentComment.Details.Body;
            ValidateUpdateComment();
        }

        #region snapshot

        /// <summary>
        /// Triggered when the debounce timer completes it's count.
        /// Take the snapshot and bim viewpoint and set the preview image.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DebounceComplete(object sender, EventArgs e)
        {
            // The snapshot is taken on the first tick, after the viewpoint has been still for one
            // full interval.
            TakeSnapshot();
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        /// <summary>
        /// Get the bim viewpoint and take the snapshot
        /// </summary>
        private void TakeSnapshot()
        {
            // Set bim viewpoint details
            string sectionData = NavisworksViews.GetClipPlanesJson(convertToFeet: false);
            // The camera is read from a copy of the current viewpoint rather than from the live
            // one.
            string cameraData = CameraConverter.ToBcfCamera(Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.CreateCopy().GetCamera(), needUnitConvert: false);
            string redlinesData = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.GetRedlines();

            _bimViewpoint = new BimViewpoint
            {
                SectionsData = sectionData,
                CameraData = cameraData,
                RedlinesData = redlinesData,
                BimFileId = lazyLoader.BimFile.Id,
            };

            // Take snapshot
            NavisworksViews.TakeSnapshot(PathSnapshot);
            
            // The path itself has not changed, but the file contents have. Raising the
            // notification again makes a bound preview reload the image.
            NotifyPropertyChanged(nameof(PathSnapshot));
        }

        /// <summary>
        /// Handle when the viewpoint changes within the Navisworks interface. Start a debounce timer to avoid spamming the update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewpointChanged(object sender, EventArgs e)
        {
            ShowSpinner = true;
            // Stopping and then starting restarts the interval. A burst of camera changes
            // therefore yields one snapshot, taken after the last change.
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        #endregion

        /// <summary>
        /// If we're on this view, send a request to associate the bimviewpoint to this comment
        /// </summary>
        /// <param name="bimViewpoint"></param>
        /// <param name="success"></param>
        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            // Mediator results reach every subscriber, so results that arrive while another view
            // is active are ignored.
            if (_currentView != PluginView.EditComment)
                return;

            if (success)
            {
                // The posted viewpoint, which now carries a server Id, replaces the local one.
                // OnPatchComment later copies it into the comment.
                _bimViewpoint = bimViewpoint;
                BimViewpointsMediator bimViewpointsMediator = new BimViewpointsMediator();
                VeldalinItem veldalinItem = new VeldalinItem
                {
                    ItemId = _currentComment.Details.Id,
                    ItemType = "Comment"
                };

                bimViewpointsMediator.PostBimViewpointAssociation(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimViewpoint.Id, veldalinItem);
            }
            else
            {
                // On failure, an error footer is shown and the user returns to Details.
                PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityUpdate);
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
            }
        }

        /// <summary>
        /// If we're on this view, send a request to update the comment
        /// </summary>
        /// <param name="success"></param>
        public void OnPostBimViewpointAssociation(bool success)
        {
            // Last step of every update path. All branches of OnUpdateClick end here with success
            // set, except a failure along the way.
            if (_currentView != PluginView.EditComment)
                return;

            if (success)
            {
                VeldalinComment comment = new VeldalinComment
                {
                    Id = _currentComment.Details.Id,
                    Body = MentionableComment.ConvertToCommentBody(),
                    MentionIds = MentionableComment.MentionIds.ToArray(),
                };

                // When the body text is unchanged, the PATCH request is skipped and OnPatchComment
                // runs directly with the local comment.
                if (_originalCommentBody.Equals(MentionableComment.ConvertToCommentBody()))
                {
                    OnPatchComment(comment, true);
                }
                else
                {
                    CommentsMediator mediator = new CommentsMediator();
                    mediator.PatchComment(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, comment, lazyLoader.CurrentIssue.Id);
                }
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityUpdate);
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
            }
        }

        /// <summary>
        /// Delete Bim Viewpoint Association was successful
        /// </summary>
        /// <param name="veldalinItem"></param>
        /// <param name="success"></param>
        public void OnDeleteBimViewpointAssociation(VeldalinItem veldalinItem, bool success)
        {
            if (_currentView != PluginView.EditComment)
                return;

            if (success)
            {
                // A retaken snapshot needs a new viewpoint and upload. A removed snapshot only
                // needs the comment's viewpoint list cleared.
                if (PathSnapshot != null)
                {
                    // Set bim viewpoint details
                    string sectionData = NavisworksViews.GetClipPlanesJson(convertToFeet: false);
                    string cameraData = CameraConverter.ToBcfCamera(Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.CreateCopy().GetCamera(), needUnitConvert: false);
                    string redlinesData = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.GetRedlines();

                    // The viewpoint is built from the camera, sections and redlines as they are
                    // now, at update time.
                    _bimViewpoint = new BimViewpoint
                    {
                        SectionsData = sectionData,
                        CameraData = cameraData,
                        RedlinesData = redlinesData,
                        BimFileId = lazyLoader.BimFile.Id,
                    };

                    S3Mediator mediator = new S3Mediator();
                    mediator.UploadPath(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, PathSnapshot, "image/png", "snapshot.png");
                }
                else
                {
                    // The list is cleared locally so that Details no longer shows the unlinked
                    // viewpoint.
                    _currentComment.Details.HasViewpoints = false;
                    _currentComment.Details.Viewpoints = new List<BimViewpoint>{};
                    OnPostBimViewpointAssociation(true);
                }
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityUpdate);
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
            }
        }

        /// <summary>
        /// On upload of the snapshot to S3, send a request to create a Bim Viewpoint
        /// </summary>
        /// <param name="path"></param>
        /// <param name="uuid"></param>
        /// <param name="success"></param>
        public void OnUploadPath(string path, string uuid, bool success)
        {
            if (_currentView != PluginView.EditComment)
                return;

            // Uploads are reported to every subscriber, so only the upload of this view's current
            // snapshot path continues the chain. A null path never matches.
            if (PathSnapshot != null && PathSnapshot == path)
                if (success)
                {
                    // The uploaded file's uuid links the snapshot to the viewpoint that is posted
                    // next.
                    _bimViewpoint.SnapshotUuid = uuid;
                    BimViewpointsMediator bimViewpointsMediator = new BimViewpointsMediator();
                    bimViewpointsMediator.PostBimViewpoint(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimViewpoint);
                }
                else
                {
                    PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityUpdate);
                    PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
                }
        }

        /// <summary>
        /// Verify whether or not all the required fields are filled out to allow a push changes to Veldalin.
        /// </summary>
        private void ValidateUpdateComment()
        {
            // Update stays disabled only when the body is blank and no snapshot is attached.
            // Either one alone is enough to allow an update.
            if (string.IsNullOrWhiteSpace(MentionableComment.ConvertToCommentBody()) && SnapshotButtonText == Properties.Resources.Add)
            {
                UpdateButtonEnabled = false;
                return;
            }
            UpdateButtonEnabled = true;
        }
    }
}

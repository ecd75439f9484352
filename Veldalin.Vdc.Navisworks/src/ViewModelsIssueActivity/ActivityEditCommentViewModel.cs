/*
 * Edits an existing issue comment in the Navisworks activity pane, including adding, replacing or
 * removing its single viewpoint snapshot. EditActivity loads a comment, and the bound properties
 * then track the edited text and the snapshot state. OnUpdateClick starts a chain of mediator
 * calls whose results come back through the IOn… callbacks, in this order: delete the old
 * association, upload the PNG, post the viewpoint, post the association, then patch the comment.
 * Each callback returns early unless the pane is showing EditComment, and _currentComment and
 * _bimViewpoint carry data between the steps. While a snapshot is attached, camera changes and
 * transactions restart a debounce timer that retakes the image.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModelsIssueActivity
{
    public class ActivityEditCommentViewModel :
        BaseViewModel,
        IViewChangeActivityPane,
        ISubscriber,
        IOnPatchComment,
        IOnPostBimViewpoint,
        IOnPostBimViewpointAssociation,
        IOnDeleteBimViewpointAssociation,
        IOnUploadPath,
        IEditActivity
    {
        /// <summary>
        /// One footer item is reused for every failure in the update chain, so the same instance
        /// can be both added and removed through PubSub.
        /// </summary>
        private readonly FooterItemViewModel _failedActivityUpdate;
        /// <summary>
        /// Viewpoint under construction. OnUpdateClick or OnDeleteBimViewpointAssociation fill its
        /// camera, clip and redline data, OnUploadPath adds the snapshot UUID, OnPostBimViewpoint
        /// replaces it with the posted result, and OnPatchComment copies it into the comment.
        /// </summary>
        private BimViewpoint _bimViewpoint;
        private ActivityPaneView _currentView;
        /// <summary>
        /// Body text as it was loaded; OnPostBimViewpointAssociation compares against it to decide
        /// whether a patch request is needed.
        /// </summary>
        private string _originalCommentBody;
        /// <summary>
        /// Taken from NavisworksViews each time the pane enters EditComment; its Tick retakes the
        /// snapshot.
        /// </summary>
        private DispatcherTimer _debounceTimer;
        private ActivityComment _currentComment;
        private bool _showInstructions;
        private bool _showSpinner;
        private bool _showButtonSpinner;
        private string _snapshotButtonText;
        private bool _updateButtonEnabled;
        /// <summary>
        /// Temp PNG path for a new snapshot, or the URL of the comment's existing snapshot; null
        /// means no snapshot.
        /// </summary>
        private string _pathSnapshot;
        /// <summary>
        /// Built in EditActivity as a separate MentionableComment from the loaded one; Cancel
        /// restores its part list.
        /// </summary>
        private MentionableComment _originalMentionableComment = new MentionableComment(Array.Empty<ICommentPart>());
        private string _commentBody = string.Empty;
        private MentionableComment _mentionableComment = new MentionableComment(Array.Empty<ICommentPart>());

        public ActivityEditCommentViewModel(
            ILazyLoader lazyLoader,
            IVeldalinLogger logMediator)
            : base(lazyLoader, logMediator)
        {
            _failedActivityUpdate = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorUpdateComment,
                ButtonText = Resources.Dismiss,
                Action = OnDismissFailedUpdateComment,
            };
            // CanExecute reads UpdateButtonEnabled, so ValidateUpdateComment also gates the Update
            // command.
            UpdateClick = new RelayCommand(_ => OnUpdateClick(), _ => UpdateButtonEnabled);
            CancelClick = new RelayCommand(_ => OnCancelClick());
            SnapshotClick = new RelayCommand(_ => OnSnapshotClick());
            UpdateButtonEnabled = false;
            ShowButtonSpinner = false;
            ShowInstructions = false;
            SnapshotButtonText = Resources.Add;
            // Forwards changes in the loader's collection as a change of MentionableUsers so
            // bindings refresh.
            lazyLoader.MentionableUsers.CollectionChanged += MentionableUsers_CollectionChanged;
        }

        public RelayCommand UpdateClick { get; }

        public RelayCommand CancelClick { get; }

        public RelayCommand SnapshotClick { get; }

        public ObservableCollection<VeldalinUser> MentionableUsers =>
            lazyLoader.MentionableUsers;

        public bool ShowInstructions
        {
            get => _showInstructions; set =>
                SetField(ref _showInstructions, value);
        }

        public bool ShowSpinner
        {
            get => _showSpinner; set => SetField(ref _showSpinner, value);
        }

        public bool ShowButtonSpinner
        {
            get => _showButtonSpinner; set => SetField(ref _showButtonSpinner, value);
        }

        public string SnapshotButtonText
        {
            get => _snapshotButtonText; set => SetField(ref _snapshotButtonText, value);
        }

        public bool UpdateButtonEnabled
        {
            get => _updateButtonEnabled; set =>
                SetField(ref _updateButtonEnabled, value);
        }

        public string CommentBody
        {
            get => _commentBody;
            set
            {
                // Revalidates only on a real change; leaving the pane sets this to null.
                if (_commentBody != value)
                {
                    SetField(ref _commentBody, value);
                    ValidateUpdateComment();
                }
            }
        }

        public MentionableComment MentionableComment
        {
            get => _mentionableComment;
            set
            {
                // Casting to object forces a reference comparison, so assigning the same instance
                // after editing its parts neither notifies nor revalidates.
                if ((object)_mentionableComment != (object)value)
                {
                    SetField(ref _mentionableComment, value);
                    ValidateUpdateComment();
                }
            }
        }

        /// <summary>
        /// Raises change on every set, with no equality check.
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

        private void MentionableUsers_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(MentionableUsers));
        }

        private void OnDismissFailedUpdateComment()
        {
            PubSub.Instance.Publish(
                Notification.MessageRemove, _failedActivityUpdate);
        }

        /// <summary>
        /// Toggles on the button text. Remove clears the path and stops live capture. Add creates a
        /// new temp file name such as &lt;temp&gt;\&lt;guid&gt;.png, captures immediately, then
        /// subscribes so later view changes recapture to that same path.
        /// </summary>
        private void OnSnapshotClick()
        {
            if (SnapshotButtonText == Resources.Remove)
            {
                PathSnapshot = null;
                SnapshotButtonText = Resources.Add;
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed -=
                    OnViewpointChanged;
                Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded -=
                    OnViewpointChanged;
            }
            else if (SnapshotButtonText == Resources.Add)
            {
                ShowInstructions = true;
                PathSnapshot = Path.Combine(
                    Path.GetTempPath(),
                    Guid.NewGuid().ToString() + ".png");
                TakeSnapshot();
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed +=
                    OnViewpointChanged;
                Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded +=
                    OnViewpointChanged;
                SnapshotButtonText = Resources.Remove;
            }

            // Adding or removing a snapshot changes whether an empty body is allowed.
            ValidateUpdateComment();
        }

        /// <summary>
        /// Disables the button and shows the spinner until OnPatchComment, or a failure callback,
        /// finishes the chain.
        /// </summary>
        private void OnUpdateClick()
        {
            UpdateButtonEnabled = false;
            ShowButtonSpinner = true;

            // Writes the edits into the loaded activity before any server call, so OnPatchComment
            // publishes the edited object.
            _currentComment.Details.MentionableComment =
                MentionableComment;
            _currentComment.Details.Body =
                MentionableComment.ConvertToCommentBody();

            // With no stored viewpoint and no snapshot, it goes straight to the association step,
            // which leads to the patch. With a new snapshot, it captures the view state and
            // uploads the PNG, and OnUploadPath takes over.
            if (_currentComment.Details.Viewpoints.Count == 0)
            {
                if (PathSnapshot == null)
                {
                    OnPostBimViewpointAssociation(true);
                }
                else
                {
                    var sectionsJson =
                        NavisworksViews.GetClipPlanesJson(false);
                    var cameraBcf = CameraConverter.ToBcfCamera(
                        Autodesk.Navisworks.Api.Application.ActiveDocument
                            .CurrentViewpoint.CreateCopy().GetCamera(), false);
                    var redlinesXml = Autodesk.Navisworks.Api.Application.ActiveDocument
                        .ActiveView.GetRedlines();
                    // Snapshot data isn't set here; OnUploadPath adds its UUID once the upload
                    // succeeds.
                    _bimViewpoint = new BimViewpoint
                    {
                        SectionsData = sectionsJson,
                        CameraData = cameraBcf,
                        RedlinesData = redlinesXml,
                        BimFileId = lazyLoader.BimFile.Id,
                    };
                    new S3Mediator().UploadPath(
                        lazyLoader.BimFile.CompanyId,
                        lazyLoader.BimFile.ProjectId,
                        PathSnapshot,
                        "image/png",
                        "snapshot.png");
                }
            }
            else
            {
                // If the path still equals the stored snapshot URL, the viewpoint is unchanged and
                // only the comment step runs. Otherwise the old association is deleted first, and
                // OnDeleteBimViewpointAssociation continues.
                if (_currentComment.Details.Viewpoints[0].Snapshot.Url == PathSnapshot)
                {
                    OnPostBimViewpointAssociation(true);
                }
                else
                {
                    new BimViewpointsMediator().DeleteBimViewpointAssociation(
                        lazyLoader.BimFile.CompanyId,
                        lazyLoader.BimFile.ProjectId,
                        _currentComment.Details.Viewpoints[0].Id,
                        new VeldalinItem
                        {
                            ItemId = _currentComment.Details.Id,
                            ItemType = "Comment",
                        },
                        Array.Empty<Type>());
                }
            }
        }

        /// <summary>
        /// Restores the loaded parts into the current instance and raises the notification by hand,
        /// because reassigning the same instance would be skipped by the setter's reference check.
        /// No server call is made.
        /// </summary>
        private void OnCancelClick()
        {
            MentionableComment.FullCommentPartList =
                _originalMentionableComment.FullCommentPartList;
            NotifyPropertyChanged(nameof(MentionableComment));
            PubSub.Instance.Publish(
                Notification.ViewChangeActivityPane, ActivityPaneView.ActivityFeed);
        }

        /// <summary>
        /// Called on every pane change; only EditComment keeps the editing state alive.
        /// </summary>
        public void ViewChangeActivityPane(ActivityPaneView view)
        {
            _currentView = view;

            if (view == ActivityPaneView.EditComment)
            {
                // The debounce handler is attached to the timer obtained here, which
                // OnViewpointChanged and DebounceComplete then use.
                _debounceTimer = NavisworksViews.GetDebounceTimer();
                _debounceTimer.Tick += DebounceComplete;
            }
            else
            {
                // Leaving the pane clears all edit state and stops live capture, so the next
                // EditActivity starts from nothing.
                MentionableComment =
                    new MentionableComment(Array.Empty<ICommentPart>());
                CommentBody = null;
                _currentComment = null;
                _bimViewpoint = null;
                PathSnapshot = null;

                _debounceTimer?.Stop();

                ShowSpinner = false;
                ShowButtonSpinner = false;

                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed -=
                    OnViewpointChanged;
                Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded -=
                    OnViewpointChanged;
            }
        }

        /// <summary>
        /// Final step of the update chain; also called directly when the body text is unchanged.
        /// </summary>
        public void OnPatchComment(VeldalinComment comment, bool success)
        {
            if (_currentView != ActivityPaneView.EditComment)
            {
                return;
            }

            // Copies the posted viewpoint, including a new snapshot object, into the comment so
            // the published activity shows it. This needs _bimViewpoint.Snapshot to be set.
            if (_bimViewpoint != null)
            {
                BimViewpoint bimViewpoint = new BimViewpoint
                {
                    BimFileId = _bimViewpoint.BimFileId,
                    CameraData = _bimViewpoint.CameraData,
                    CreatedAt = _bimViewpoint.CreatedAt,
                    Id = _bimViewpoint.Id,
                    RedlinesData = _bimViewpoint.RedlinesData,
                    SectionsData = _bimViewpoint.SectionsData,
                    Snapshot = new BimViewpointSnapshot()
                    {
                        Id = _bimViewpoint.Snapshot.Id,
                        Name = _bimViewpoint.Snapshot.Name,
                        Url = _bimViewpoint.Snapshot.Url,
                    },
                    UpdatedAt = _bimViewpoint.UpdatedAt,
                };
                _currentComment.Details.HasViewpoints = true;
                _currentComment.Details.Viewpoints =
                    new List<BimViewpoint> { bimViewpoint };
            }

            UpdateButtonEnabled = true;
            ShowButtonSpinner = false;

            // On failure it shows the error but stays in the editor, with the button already
            // re-enabled above, so the user can retry.
            if (!success)
            {
                _currentComment.IsAwaitingLoad = false;
                PubSub.Instance.Publish(
                    Notification.MessageAdd, _failedActivityUpdate);
                return;
            }

            // On success it publishes the updated activity and returns to the feed.
            PubSub.Instance.Publish(
                Notification.AddActivity,
                _currentComment);
            PubSub.Instance.Publish(
                Notification.ViewChangeActivityPane, ActivityPaneView.ActivityFeed);
        }

        /// <summary>
        /// Drops any live-capture handlers first, so an existing snapshot is shown without being
        /// recaptured. The activity must be an ActivityComment; otherwise the cast yields null and
        /// the next line throws.
        /// </summary>
        public void EditActivity(VeldalinActivity activity)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument
                .CurrentViewpoint.Changed -= OnViewpointChanged;
            Autodesk.Navisworks.Api.Application.ActiveDocument
                .TransactionEnded -= OnViewpointChanged;

            _currentComment = activity as ActivityComment;
            _originalCommentBody =
                _currentComment.Details.MentionableComment.ConvertToCommentBody();
            _originalMentionableComment =
                new MentionableComment(_currentComment.Details.MentionableComment);
            MentionableComment =
                _currentComment.Details.MentionableComment;

            // An existing viewpoint shows its snapshot URL, and the button offers Remove.
            if (_currentComment.Details.Viewpoints.Count > 0)
            {
                PathSnapshot =
                    _currentComment.Details.Viewpoints[0].Snapshot.Url;
                SnapshotButtonText = Resources.Remove;
            }
            else
            {
                SnapshotButtonText = Resources.Add;
            }

            // Set after the button text so validation sees the final snapshot state.
            CommentBody = _currentComment.Details.Body;

            ValidateUpdateComment();
        }

        /// <summary>
        /// Stopping the timer makes each burst of view changes produce exactly one capture.
        /// </summary>
        private void DebounceComplete(object sender, System.EventArgs e)
        {
            TakeSnapshot();
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        private void TakeSnapshot()
        {
            NavisworksViews.TakeSnapshot(PathSnapshot);
            NotifyPropertyChanged(nameof(PathSnapshot));
        }

        /// <summary>
        /// Every change restarts the delay, so the capture happens only after the view has been
        /// still for the timer's interval. Meanwhile the spinner shows that a capture is pending.
        /// </summary>
        private void OnViewpointChanged(object sender, System.EventArgs e)
        {
            ShowSpinner = true;
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        /// <summary>
        /// On success it keeps the server's viewpoint, which carries the Id and snapshot, and links
        /// it to the comment. The result arrives in OnPostBimViewpointAssociation.
        /// </summary>
        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            if (_currentView != ActivityPaneView.EditComment)
            {
                return;
            }

            if (success)
            {
                _bimViewpoint = bimViewpoint;
                new BimViewpointsMediator().PostBimViewpointAssociation(
                    lazyLoader.BimFile.CompanyId,
                    lazyLoader.BimFile.ProjectId,
                    _bimViewpoint.Id,
                    new VeldalinItem
                    {
                        ItemId = _currentComment.Details.Id,
                        ItemType = "Comment",
                    },
                    Array.Empty<Type>());
            }
            else
            {
                PubSub.Instance.Publish(
                    Notification.MessageAdd, _failedActivityUpdate);
                PubSub.Instance.Publish(
                    Notification.ViewChangeActivityPane,
                    ActivityPaneView.ActivityFeed);
            }
        }

        public void OnPostBimViewpointAssociation(bool success)
        {
            if (_currentView != ActivityPaneView.EditComment)
            {
                return;
            }

            if (success)
            {
                // Don't hit the backend if the comment body hasn't changed.
                VeldalinComment comment =
                    new VeldalinComment
                    {
                        Id = _currentComment.Details.Id,
                        Body = MentionableComment.ConvertToCommentBody(),
                        MentionIds =
                            MentionableComment.MentionIds.ToArray(),
                    };
                // Only the body text is compared. When it matches, the patch is skipped, but
                // OnPatchComment still runs so viewpoint changes reach the activity.
                if (_originalCommentBody.Equals(
                    MentionableComment.ConvertToCommentBody()))
                {
                    OnPatchComment(comment, true);
                }
                else
                {
                    // Marked as awaiting until OnPatchComment reports; a failure clears the flag
                    // there.
                    _currentComment.IsAwaitingLoad = true;
                    new CommentsMediator().PatchComment(
                        lazyLoader.BimFile.CompanyId,
                        lazyLoader.BimFile.ProjectId,
                        comment,
                        lazyLoader.CurrentIssue.Id);
                }
            }
            else
            {
                PubSub.Instance.Publish(
                    Notification.MessageAdd, _failedActivityUpdate);
                PubSub.Instance.Publish(
                    Notification.ViewChangeActivityPane,
                    ActivityPaneView.ActivityFeed);
            }
        }

        /// <summary>
        /// Runs after the old association has been removed.
        /// </summary>
        public void OnDeleteBimViewpointAssociation(
            VeldalinItem veldalinItem,
            bool success)
        {
            if (_currentView != ActivityPaneView.EditComment)
            {
                return;
            }

            if (success)
            {
                // A path here differs from the old URL, so it is a new capture. The view state is
                // rebuilt and uploaded, and the chain continues in OnUploadPath.
                if (PathSnapshot != null)
                {
                    var sectionsJson = NavisworksViews.GetClipPlanesJson(false);
                    var cameraBcf = CameraConverter.ToBcfCamera(
                        Autodesk.Navisworks.Api.Application.ActiveDocument
                            .CurrentViewpoint.CreateCopy().GetCamera(), false);
                    var redlinesXml = Autodesk.Navisworks.Api.Application.ActiveDocument
                        .ActiveView.GetRedlines();
                    _bimViewpoint = new BimViewpoint
                    {
                        SectionsData = sectionsJson,
                        CameraData = cameraBcf,
                        RedlinesData = redlinesXml,
                        BimFileId = lazyLoader.BimFile.Id,
                    };
                    new S3Mediator().UploadPath(
                        lazyLoader.BimFile.CompanyId,
                        lazyLoader.BimFile.ProjectId,
                        PathSnapshot,
                        "image/png",
                        "snapshot.png");
                }
                else // No snapshot so no need to call PostBimViewpoint.
                {
                    // Clears the viewpoint locally, because OnPatchComment only copies one in when
                    // _bimViewpoint is set.
                    _currentComment.Details.HasViewpoints = false;
                    _currentComment.Details.Viewpoints = new List<BimViewpoint>();

                    OnPostBimViewpointAssociation(true);
                }
            }
            else
            {
                PubSub.Instance.Publish(
                    Notification.MessageAdd, _failedActivityUpdate);
                PubSub.Instance.Publish(
                    Notification.ViewChangeActivityPane,
                    ActivityPaneView.ActivityFeed);
            }
        }

        /// <summary>
        /// Ignores upload results for any path other than this view's snapshot.
        /// </summary>
        public void OnUploadPath(string path, string uuid, bool success)
        {
            if (_currentView != ActivityPaneView.EditComment)
            {
                return;
            }

            if (PathSnapshot != null && PathSnapshot == path)
            {
                if (success)
                {
                    // Attaches the uploaded file's UUID to the viewpoint before posting it;
                    // OnPostBimViewpoint continues.
                    _bimViewpoint.SnapshotUuid = uuid;
                    new BimViewpointsMediator().PostBimViewpoint(
                        lazyLoader.BimFile.CompanyId,
                        lazyLoader.BimFile.ProjectId,
                        _bimViewpoint,
                        Array.Empty<Type>());
                }
                else
                {
                    PubSub.Instance.Publish(
                        Notification.MessageAdd, _failedActivityUpdate);
                    PubSub.Instance.Publish(
                        Notification.ViewChangeActivityPane,
                        ActivityPaneView.ActivityFeed);
                }
            }
        }

        /// <summary>
        /// Update is enabled when the body has non-blank text or a snapshot is attached (the button
        /// reads Remove). For example, blank text with Remove enables it, and blank text with Add
        /// disables it.
        /// </summary>
        private void ValidateUpdateComment()
        {
            // The comment can't be empty if the user hasn't added a snapshot.
            if (string.IsNullOrWhiteSpace(MentionableComment.ConvertToCommentBody()) &&
                SnapshotButtonText == Resources.Add)
            {
                UpdateButtonEnabled = false;
            }
            else
            {
                UpdateButtonEnabled = true;
            }
        }
    }
}

/*
 * Lets the user attach the current Navisworks view to a new comment on the current issue, and
 * keeps a preview snapshot current while this pane is shown. Entering the pane writes a PNG to a
 * fresh temp path and re-takes it through a debounce timer whenever the viewpoint changes or a
 * document transaction ends. Submitting captures section planes, camera and redlines, then runs a
 * chain of requests: upload the snapshot, post the viewpoint, post the comment, then post the
 * viewpoint–comment association. Each result handler starts the next request only on success; a
 * failure shows the shared error footer, and the last step adds the comment to the activity feed
 * and switches back to it.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace Veldalin.Vdc.Navisworks.ViewModelsIssueActivity
{
    public class ActivityCreateViewpointViewModel : BaseViewModel,
        ICreateCommentViewpoint,
        ISubscriber,
        IViewChangeActivityPane,
        IOnUploadPath,
        IOnPostBimViewpoint,
        IOnPostComment,
        IOnPostBimViewpointAssociation
    {
        /// <summary>
        /// Built locally on submit with capture data, then replaced by the server's copy in
        /// OnPostBimViewpoint so its Id and Snapshot are available to the later steps.
        /// </summary>
        private BimViewpoint _bimViewpoint;
        private MentionableComment _mentionableComment = new MentionableComment();
        private string _commentBody = string.Empty;
        private string _mentionableCommentBody = string.Empty;
        private VeldalinComment _comment;
        private ActivityPaneView _currentView;
        private DispatcherTimer _debounceTimer;
        /// <summary>
        /// One footer instance is used for every failure in the chain, so dismissing it can remove
        /// the same object that was added.
        /// </summary>
        private readonly FooterItemViewModel _snapshotError;
        private string _pathSnapshot;
        private bool _isLoading;
        private bool _showSpinner;

        public RelayCommand SubmitClick { get; }
        public RelayCommand CancelClick { get; }

        public ObservableCollection<VeldalinUser> MentionableUsers => lazyLoader.MentionableUsers;
        public string PathSnapshot
        {
            get => _pathSnapshot;
            set
            {
                _pathSnapshot = value;
                NotifyPropertyChanged("PathSnapshot");
            }
        }
        public bool IsLoading
        {
            get => _isLoading;
            set => SetField(ref _isLoading, value);
        }
        public bool ShowSpinner
        {
            get => _showSpinner;
            set => SetField(ref _showSpinner, value);
        }
        public MentionableComment MentionableComment
        {
            get => _mentionableComment;
            set => SetField(ref _mentionableComment, value);
        }
        public string CommentBody
        {
            get => _commentBody;
            set => SetField(ref _commentBody, value);
        }
        public string MentionableCommentBody
        {
            get => _mentionableCommentBody;
            set => SetField(ref _mentionableCommentBody, value);
        }

        public ActivityCreateViewpointViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            _snapshotError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorCreatingSnapshots,
                ButtonText = Resources.Dismiss,
                Action = OnDismissSnapshotError
            };

            // Both commands are enabled only while IsLoading is false, so they are disabled from
            // submit until the chain ends or the pane is re-entered.
            SubmitClick = new RelayCommand(_ => { OnSubmitClick(); }, _ => !IsLoading);
            // Cancel is disabled while a submit is running so the chain is not left half finished.
            // Submit is disabled as well so a second chain cannot start.
            CancelClick = new RelayCommand(_ => { OnCancelClick(); }, _ => !IsLoading);

            // Changes to the shared user list are re-raised as a MentionableUsers change, because
            // the property itself returns the same collection object.
            lazyLoader.MentionableUsers.CollectionChanged += MentionableUsers_CollectionChanged;
        }

        private void MentionableUsers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("MentionableUsers");
        }

        private void OnDismissSnapshotError()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _snapshotError);
        }

        private void OnSubmitClick()
        {
            // Set before any capture work so that both commands turn off at once.
            IsLoading = true;
            var sectionsData = NavisworksViews.GetClipPlanesJson();
            var camera = Application.ActiveDocument.CurrentViewpoint.CreateCopy().GetCamera();
            var cameraData = CameraConverter.ToBcfCamera(camera);
            var redlines = Application.ActiveDocument.ActiveView.GetRedlines();
            _bimViewpoint = new BimViewpoint
            {
                SectionsData = sectionsData,
                CameraData = cameraData,
                RedlinesData = redlines,
                BimFileId = lazyLoader.CurrentIssue.CoordinationIssueFile.Id
            };
            var s3Mediator = new S3Mediator();
            var type = "image/png";
            var fileName = "snapshot.png";
            // Uploads the PNG that is already at PathSnapshot; the outcome is handled in
            // OnUploadPath, which continues the chain.
            s3Mediator.UploadPath(
                lazyLoader.CurrentIssue.CompanyId,
                lazyLoader.CurrentIssue.ProjectId,
                PathSnapshot,
                type,
                fileName);
        }

        public void OnUploadPath(string path, string uuid, bool success)
        {
            // Each result handler returns early when the pane is no longer on this view. A
            // response that arrives after leaving does nothing further.
            if (_currentView != ActivityPaneView.CreateCommentViewpoint)
                return;
            // Only the upload for this pane's own file continues the chain. PathSnapshot gets a
            // new GUID name each time the view is entered, so a result for an older path does not
            // match.
            if (PathSnapshot != null && PathSnapshot == path)
            {
                if (success)
                {
                    // The uuid from the upload links the stored snapshot to the viewpoint being
                    // posted.
                    _bimViewpoint.SnapshotUuid = uuid;
                    var bimViewpointsMediator = new BimViewpointsMediator();
                    bimViewpointsMediator.PostBimViewpoint(
                        lazyLoader.CurrentIssue.CompanyId,
                        lazyLoader.CurrentIssue.ProjectId,
                        _bimViewpoint);
                }
                else
                {
                    PubSub.Instance.Publish(Notification.MessageAdd, _snapshotError);
                    ShowSpinner = false;
                    IsLoading = false;
                }
            }
        }

        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            if (_currentView != ActivityPaneView.CreateCommentViewpoint)
                return;
            if (success)
            {
                // Keeps the returned viewpoint, whose Id is used for the association and whose
                // Snapshot is copied into the feed entry.
                _bimViewpoint = bimViewpoint;
                var commentsMediator = new CommentsMediator();
                // The comment body and mention ids come from MentionableComment, not from
                // CommentBody.
                var message = MentionableComment.ConvertToCommentBody();
                var comment = new VeldalinComment
                {
                    Body = message,
                    MentionIds = MentionableComment.MentionIds.ToArray()
                };
                commentsMediator.PostComment(
                    lazyLoader.CurrentIssue.CompanyId,
                    lazyLoader.CurrentIssue.ProjectId,
                    comment,
                    lazyLoader.CurrentIssue.Id);
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _snapshotError);
                ShowSpinner = false;
                IsLoading = false;
            }
        }

        public void OnPostComment(VeldalinComment comment, bool success)
        {
            if (_currentView != ActivityPaneView.CreateCommentViewpoint)
                return;
            if (success)
            {
                // Stored so its creator and timestamps can fill the feed entry, and so its Id can
                // be deleted if the association fails.
                _comment = comment;
                var bimViewpointsMediator = new BimViewpointsMediator();
                var veldalinItem = new VeldalinItem
                {
                    ItemId = comment.Id,
                    ItemType = "Comment"
                };
                bimViewpointsMediator.PostBimViewpointAssociation(
                    lazyLoader.CurrentIssue.CompanyId,
                    lazyLoader.CurrentIssue.ProjectId,
                    _bimViewpoint.Id,
                    veldalinItem);
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _snapshotError);
                ShowSpinner = false;
                IsLoading = false;
            }
        }

        public void OnPostBimViewpointAssociation(bool success)
        {
            if (_currentView != ActivityPaneView.CreateCommentViewpoint)
                return;
            if (success)
            {
                // Builds a separate BimViewpoint for the feed. It copies each field of the posted
                // viewpoint and puts the snapshot fields into a new BimViewpointSnapshot.
                var viewpoint = new BimViewpoint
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
                        Url = _bimViewpoint.Snapshot.Url
                    },
                    UpdatedAt = _bimViewpoint.UpdatedAt
                };
                var message = MentionableComment.ConvertToCommentBody();
                // Rebuilds the mention model from the converted body and the current user list,
                // and its Text becomes the displayed body.
                var mentionableComment = new MentionableComment(message, lazyLoader.MentionableUsers);
                // The activity Id is set to -1, while Details carries the comment's real Id.
                var commentActivity = new ActivityComment()
                {
                    Id = -1,
                    CreatedAt = _comment.CreatedAt,
                    Details = new ActivityCommentDetails
                    {
                        Id = _comment.Id,
                        Body = mentionableComment.Text,
                        MentionableComment = mentionableComment,
                        CreatedAt = _comment.CreatedAt,
                        UpdatedAt = _comment.UpdatedAt,
                        Creator = new VeldalinUser
                        {
                            Id = _comment.Creator.Id,
                            Name = _comment.Creator.Name,
                        },
                        Viewpoints = new System.Collections.Generic.List<BimViewpoint>
                        {
                            viewpoint,
                        },
                        HasViewpoints = true,
                        IsOwner = _comment.Creator.Id == lazyLoader.CurrentUser.Id
                    },
                    Type = "comment"
                };
                // IsLoading is cleared here on full success; the association failure branch leaves it
                // set and relies on the pane change to reset the view.
                IsLoading = false;
                PubSub.Instance.Publish(Notification.AddActivity, commentActivity);
                PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.ActivityFeed);
            }
            else
            {
                // Rolls back the chain's visible result: the comment already exists but is not
                // linked to a viewpoint, so it is deleted before the error is shown.
                LogHelper.Log.Error("Creating BimViewpointAssociation failed; deleting comment previously created");
                var commentsMediator = new CommentsMediator();
                commentsMediator.DeleteComment(
                    lazyLoader.CurrentIssue.CompanyId,
                    lazyLoader.CurrentIssue.ProjectId,
                    _comment.Id,
                    lazyLoader.CurrentIssue.Id);
                PubSub.Instance.Publish(Notification.MessageAdd, _snapshotError);
                // IsLoading stays true here. It is cleared at the next entry into this view, in
                // ViewChangeActivityPane.
                PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.ActivityFeed);
            }
        }

        private void OnCancelClick()
        {
            PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.ActivityFeed);
        }

        /// <summary>
        /// Entering the view sets up the snapshot path, timer and document handlers. Any other view
        /// removes the handlers, stops the timer and clears the draft comment and viewpoint.
        /// </summary>
        public void ViewChangeActivityPane(ActivityPaneView view)
        {
            _currentView = view;
            if (view == ActivityPaneView.CreateCommentViewpoint)
            {
                // A fresh GUID file name in the temp folder per entry keeps each visit's snapshot
                // separate.
                PathSnapshot = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid().ToString()}.png");
                TakeSnapshot();
                _debounceTimer = NavisworksViews.GetDebounceTimer();
                _debounceTimer.Tick += DebounceComplete;
                // Both camera changes and completed document transactions restart the debounce, so
                // edits to the model also refresh the preview.
                Application.ActiveDocument.CurrentViewpoint.Changed += OnViewpointChanged;
                Application.ActiveDocument.TransactionEnded += OnViewpointChanged;
                IsLoading = false;
            }
            else
            {
                Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;
                Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
                _debounceTimer?.Stop();
                _bimViewpoint = null;
                ShowSpinner = false;
                MentionableComment = new MentionableComment();
                CommentBody = string.Empty;
            }
        }

        /// <summary>
        /// Runs once the timer interval passes with no new change. It re-takes the snapshot, then
        /// stops the timer so it does not fire again until the next change.
        /// </summary>
        private void DebounceComplete(object sender, EventArgs e)
        {
            TakeSnapshot();
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        /// <summary>
        /// Overwrites the file at the same path, then raises PathSnapshot even though its value is
        /// unchanged, so bindings re-read the path after the file is rewritten.
        /// </summary>
        private void TakeSnapshot()
        {
            NavisworksViews.TakeSnapshot(PathSnapshot);
            NotifyPropertyChanged("PathSnapshot");
        }

        /// <summary>
        /// Stop followed by Start restarts the interval. A burst of change events, such as while
        /// orbiting, therefore gives one snapshot after the last event instead of one per event.
        /// </summary>
        private void OnViewpointChanged(object sender, EventArgs e)
        {
            ShowSpinner = true;
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        /// <summary>
        /// Stores the draft text and mention model. OnSubmitClick later reads MentionableComment
        /// when it builds the posted comment.
        /// </summary>
        public void CreateCommentViewpoint(string commentBody, MentionableComment mentionableComment)
        {
            CommentBody = commentBody;
            MentionableComment = mentionableComment;
        }
    }
}

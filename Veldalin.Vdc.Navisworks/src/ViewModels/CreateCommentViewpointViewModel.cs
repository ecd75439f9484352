/*
 * Runs the screen that creates a comment with an attached viewpoint. When the view opens, it saves
 * a PNG snapshot to a temp path. It retakes the snapshot, debounced, after viewpoint or document
 * changes. Submit packs clip planes, the camera as BCF and redlines into a BimViewpoint. It then
 * chains four mediator calls, each started from the previous one's callback: snapshot upload,
 * viewpoint post, comment post and viewpoint-to-comment association. The callbacks share
 * _bimViewpoint, _comment and _currentView. Each failure shows an error footer and returns to
 * Details. A successful association publishes a locally built activity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Autodesk.Navisworks.Api;

using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Navisworks.Mediators;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public class CreateCommentViewpointViewModel : BaseViewModel,
        ICreateCommentViewpoint, ISubscriber, IViewChange, IOnUploadPath, IOnPostBimViewpoint, IOnPostComment, IOnPostBimViewpointAssociation
    {
        /// <summary>
        /// Built on submit, then replaced by the server's copy after posting so it has an Id and
        /// Snapshot. Association and the final activity read it. It is cleared when the view is
        /// left.
        /// </summary>
        private BimViewpoint _bimViewpoint;
        /// <summary>
        /// The posted comment from the server, kept for the association result: its fields build
        /// the activity, and its Id is deleted if association fails.
        /// </summary>
        private VeldalinComment _comment;
        /// <summary>
        /// The last view passed to ViewChange. Every callback does nothing unless this is
        /// CreateCommentViewpoint.
        /// </summary>
        private PluginView _currentView;
        /// <summary>
        /// A new timer comes from NavisworksViews on each entry to the view.
        /// </summary>
        private DispatcherTimer _debounceTimer;
        /// <summary>
        /// The footer items are kept as fields so the dismiss handlers publish the same instances
        /// that were added.
        /// </summary>
        private readonly FooterItemViewModel _snapshotError;
        private readonly FooterItemViewModel _failedActivityCreate;
        private string _pathSnapshot;
        /// <summary>
        /// Disables Submit and Cancel. Submit sets it, and it is cleared only on entering the view
        /// or after association succeeds.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// True while a snapshot refresh is waiting for the debounce timer.
        /// </summary>
        private bool _showSpinner;
        public RelayCommand SubmitClick { get; }
        public RelayCommand CancelClick { get; }
        /// <summary>
        /// Forwards the loader's collection, so change notification is raised by hand in
        /// MentionableUsers_CollectionChanged.
        /// </summary>
        public ObservableCollection<VeldalinUser> MentionableUsers => lazyLoader.MentionableUsers;

        public string PathSnapshot
        {
            get => _pathSnapshot;
            set
            {
                _pathSnapshot = value;
                // Raises change even when the value is unchanged.
                NotifyPropertyChanged(nameof(PathSnapshot));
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

        private string _commentBody = string.Empty;
        /// <summary>
        /// The body of the comment.
        /// </summary>
        public string CommentBody
        {
            get => _commentBody;
            set => SetField(ref _commentBody, value);
        }

        private MentionableComment _mentionableComment = new MentionableComment(Array.Empty<ICommentPart>());
        /// <summary>
        /// The MentionableComment object derived from CommentBody.
        /// </summary>
        public MentionableComment MentionableComment 
        {
            get => _mentionableComment;
            set => SetField(ref _mentionableComment, value);
        }

        private string _mentionableCommentBody = string.Empty;
        /// <summary>
        /// The body of the comment as influenced by the MentionableComment object, manually converted to a string.
        /// </summary>
        public string MentionableCommentBody
        {
            get => _mentionableCommentBody;
            set => SetField(ref _mentionableCommentBody, value);
        }

        public CreateCommentViewpointViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            _snapshotError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Veldalin.Vdc.Utilities.Properties.Resources.ErrorCreatingSnapshots,
                ButtonText = Veldalin.Vdc.Utilities.Properties.Resources.Dismiss,
                Action = OnDismissSnapshotError
            };
            _failedActivityCreate = new FooterItemViewModel 
            {
                Icon = FooterItemIcon.Error,
                Message = Veldalin.Vdc.Utilities.Properties.Resources.ErrorCreateComment, 
                ButtonText = Veldalin.Vdc.Utilities.Properties.Resources.Dismiss,
                Action = OnDismissFailedCreateComment
            };
            // CanExecute is false while IsLoading, so the button disables during a submit.
            SubmitClick = new RelayCommand(_ => OnSubmitClick(), _ => !IsLoading);
            // Cancel is disabled while a submit is in progress. Submit is disabled likewise.
            CancelClick = new RelayCommand(_ => OnCancelClick(), _ => !IsLoading);
            // The property always returns the same collection instance, so bindings need an
            // explicit notification when its contents change.
            lazyLoader.MentionableUsers.CollectionChanged += MentionableUsers_CollectionChanged;
        }

        private void MentionableUsers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("MentionableUsers");
        }

        private void OnDismissFailedCreateComment()
        {
            // Removal relies on passing the same FooterItemViewModel instance that was added.
            PubSub.Instance.Publish(Notification.MessageRemove, _failedActivityCreate);
        }

        private void OnDismissSnapshotError()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _snapshotError);
        }

        private void OnSubmitClick()
        {
            // Guards against a second submit that arrives before the command's CanExecute is
            // re-queried.
            if (IsLoading) return;
            IsLoading = true;

            // create bim viewpoint

            // get clipping planes data, including box and clip planes
            var sectionsJson = NavisworksViews.GetClipPlanesJson(false);

            // get current navisworks camera
            var camera = Application.ActiveDocument.CurrentViewpoint.CreateCopy().GetCamera();

            // convert navisworks camera to BCF camera
            var cameraJSON = CameraConverter.ToBcfCamera(camera, false);

            // get current view data for redlines
            var redlinesJSON = Application.ActiveDocument.ActiveView.GetRedlines();

            // SnapshotUuid is not known yet; OnUploadPath fills it in after the upload.
            _bimViewpoint = new BimViewpoint
            {
                SectionsData = sectionsJson,
                CameraData = cameraJSON,
                RedlinesData = redlinesJSON,
                BimFileId = lazyLoader.CurrentIssue.CoordinationIssueFile.Id
            };

            // The upload result comes back through OnUploadPath, which starts the next step of the
            // chain.
            var s3 = new Veldalin.Vdc.Navisworks.Mediators.S3Mediator();
            s3.UploadPath(
                lazyLoader.CurrentIssue.CompanyId,
                lazyLoader.CurrentIssue.ProjectId,
                PathSnapshot, "image/png", "snapshot.png");
        }

        public void OnUploadPath(string path, string uuid, bool success)
        {
            // Ignores results that arrive after the user has left this screen.
            if (_currentView != PluginView.CreateCommentViewpoint) return;

            // PathSnapshot gets a fresh GUID name each time the view is entered, so an upload
            // started from an earlier visit fails this match and is dropped.
            if (PathSnapshot == null || PathSnapshot != path) return;
            if (success)
            {
                // Links the uploaded image to the viewpoint before posting it. The post result
                // comes back in OnPostBimViewpoint.
                _bimViewpoint.SnapshotUuid = uuid;
                var mediator = new BimViewpointsMediator();
                mediator.PostBimViewpoint(
                    lazyLoader.CurrentIssue.CompanyId,
                    lazyLoader.CurrentIssue.ProjectId,
                    _bimViewpoint);
                return;
            }

            // Unlike the other failure paths, this one also hides the spinner.
            PubSub.Instance.Publish(Notification.MessageAdd, _snapshotError);
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
            ShowSpinner = false;
        }

        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            if (_currentView != PluginView.CreateCommentViewpoint) return;
            if (success)
            {
                // create comment
                _bimViewpoint = bimViewpoint;
                var mediator = new CommentsMediator();
                mediator.PostComment(
                    lazyLoader.CurrentIssue.CompanyId,
                    lazyLoader.CurrentIssue.ProjectId,
                    new VeldalinComment
                    {
                        Body = MentionableComment.ConvertToCommentBody(),
                        MentionIds = MentionableComment?.MentionIds.ToArray()
                    },
                    lazyLoader.CurrentIssue.Id);
                return;
            }
            
            PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityCreate);
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
        }

        public void OnPostComment(VeldalinComment comment, bool success)
        {
            if (_currentView != PluginView.CreateCommentViewpoint) return;
            if (success)
            {
                // Kept for OnPostBimViewpointAssociation, which builds the activity from it or
                // deletes it on failure.
                _comment = comment;
                var mediator = new BimViewpointsMediator();
                mediator.PostBimViewpointAssociation(
                    lazyLoader.CurrentIssue.CompanyId,
                    lazyLoader.CurrentIssue.ProjectId,
                    _bimViewpoint.Id,
                    new VeldalinItem
                    {
                        ItemId = comment.Id,
                        ItemType = "Comment"
                    });
                return;
            }
            PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityCreate);
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
        }

        public void OnPostBimViewpointAssociation(bool success)
        {
            if (_currentView != PluginView.CreateCommentViewpoint) return;
            if (success)
            {
                // A new object copying the server viewpoint's fields, including a fresh
                // BimViewpointSnapshot with the same Id, Name and Url.
                var viewpoint = new BimViewpoint()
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
                // Re-parses the stored body against the current mentionable users so mentions
                // display as they do in loaded comments.
                var comment = new MentionableComment(_comment.Body, 
                    ((IReadOnlyCollection<VeldalinUser>)lazyLoader.MentionableUsers));
                // Id -1 marks an activity built locally rather than read from the server. Its
                // details come from the stored comment and viewpoint.
                var activity = new ActivityComment
                {
                    Id = -1,
                    CreatedAt = _comment.CreatedAt,
                    Details = new ActivityCommentDetails()
                    {
                        Id = _comment.Id,
                        Body = comment.Text,
                        MentionableComment = comment,
                        CreatedAt = _comment.CreatedAt,
                        UpdatedAt = _comment.UpdatedAt,
                        Creator = new VeldalinUser
                        {
                            Id = _comment.Creator.Id,
                            Name = _comment.Creator.Name
                        },
                        Viewpoints = new List<BimViewpoint> {viewpoint},
                        HasViewpoints = true,
                        IsOwner = _comment.Creator.Id == lazyLoader.CurrentUser.Id
                    },
                    Type = "comment"
                };
                // Clears the loading state before leaving so the buttons work on the next visit.
                IsLoading = false;
                PubSub.Instance.Publish(Notification.AddActivity, activity);
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
                return;
            }

            // cleanup
            LogHelper.Log.Error("Creating BimViewpointAssociation failed; deleting comment previously created");
            // The comment already exists on the server but has no viewpoint link, so it is removed
            // before the error is shown.
            new CommentsMediator().DeleteComment(
                lazyLoader.CurrentIssue.CompanyId,
                lazyLoader.CurrentIssue.ProjectId,
                _comment.Id,
                lazyLoader.CurrentIssue.Id);
            PubSub.Instance.Publish(Notification.MessageAdd, _snapshotError);
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
        }

        /// <summary>
        /// Delegate used to handle a <see cref="CancelClick"/> button click event.
        /// </summary>
        private void OnCancelClick()
        {
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
        }

        public void ViewChange(PluginView view)
        {
            _currentView = view;
            if (view == PluginView.CreateCommentViewpoint)
            {
                // A new GUID-named file each time; OnUploadPath uses this path to tell the current
                // upload apart from older ones.
                PathSnapshot = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                TakeSnapshot();
                // The Tick handler is attached to the new timer returned here, and the document
                // events are subscribed for this visit.
                _debounceTimer = NavisworksViews.GetDebounceTimer();
                _debounceTimer.Tick += DebounceComplete;
                // Camera changes and finished transactions both restart the debounce through
                // OnViewpointChanged.
                Application.ActiveDocument.CurrentViewpoint.Changed += OnViewpointChanged;
                Application.ActiveDocument.TransactionEnded += OnViewpointChanged;
                IsLoading = false;
                return;
            }

            // clear stuff out
            Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;
            Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
            _debounceTimer?.Stop();
            // Resets the shared state and the comment inputs so the next visit starts empty.
            _bimViewpoint = null;
            ShowSpinner = false;
            MentionableComment = new MentionableComment(Array.Empty<ICommentPart>());
            CommentBody = string.Empty;
        }

        /// <summary>
        /// Runs once after changes stop: it retakes the snapshot, stops the timer and hides the
        /// spinner.
        /// </summary>
        private void DebounceComplete(object sender, EventArgs e)
        {
            TakeSnapshot();
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        private void TakeSnapshot()
        {
            NavisworksViews.TakeSnapshot(PathSnapshot);
            // The path is unchanged, but raising change lets bindings reload the rewritten file.
            NotifyPropertyChanged("PathSnapshot");
        }

        private void OnViewpointChanged(object sender, EventArgs e)
        {
            ShowSpinner = true;
            // Stop then Start restarts the interval. A burst of changes therefore produces one
            // snapshot, taken after the last change plus the timer interval.
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        /// <summary>
        /// Only stores the inputs; OnSubmitClick and the callback chain read MentionableComment
        /// when posting.
        /// </summary>
        public void CreateCommentViewpoint(string commentBody, MentionableComment mentionableComment)
        {
            CommentBody = commentBody;
            MentionableComment = mentionableComment;
        }
    }
}

/*
 * Runs the reassign screen, where the user picks a new assignee, writes a comment with mentions
 * and may attach a live snapshot of the current view. Update then drives a chain of server calls,
 * and each mediator call's outcome is handled in the matching On callback. The order is: upload
 * image, post viewpoint, post issue assignment, post comment, link the viewpoint to the comment,
 * then publish a success item and a local activity entry. Steps that are not needed are skipped,
 * and any failure shows an error item and leaves the screen. State passes between steps through
 * the private fields, and leaving the view resets the form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

using Application = Autodesk.Navisworks.Api.Application;
using Path = System.IO.Path;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public class ReassignViewModel : BaseViewModel, IViewChange, ISubscriber, IOnPostBimViewpointAssociation, IOnPostComment,
        IOnPostBimViewpoint, IOnPostIssueAssignment, IOnUploadPath
    {
        /// <summary>
        /// Footer items are built once and reused, so a MessageRemove published with the same item
        /// matches what was added. The snapshot error has no timeout and stays until Dismiss.
        /// </summary>
        private readonly FooterItemViewModel _issueUpdated;
        private readonly FooterItemViewModel _issueFailed;
        private readonly FooterItemViewModel _snapshotError;
        private readonly ObservableCollection<VeldalinUser> _assignees;

        /// <summary>
        /// Obtained each time the view opens. It is restarted on every viewpoint change, so a
        /// snapshot is retaken only once the view has been still for the timer's interval.
        /// </summary>
        private DispatcherTimer _debounceTimer;
        /// <summary>
        /// _previousView is the view shown before this one, and it decides where MoveBackToView
        /// returns.
        /// </summary>
        private PluginView _currentView;
        private PluginView _previousView;
        /// <summary>
        /// Holds the captured camera, sections and redlines, and is replaced by the server's copy
        /// in OnPostBimViewpoint. Null means no snapshot is attached, which makes the later steps
        /// skip viewpoint work.
        /// </summary>
        private BimViewpoint _bimViewpoint;
        private VeldalinComment _comment;
        private CoordinationIssueAssignment _issueAssignment;
        private string _snapshotButtonText;
        private bool _showInstructions;
        private bool _updateButtonEnabled;
        private bool _updateButtonLoading;
        private bool _showSpinner;
        private string _pathSnapshot;
        private VeldalinUser _assignee = new VeldalinUser();
        private string _commentBody = string.Empty;
        private MentionableComment _mentionableComment = new MentionableComment();

        public RelayCommand UpdateClick { get; }
        public RelayCommand CancelClick { get; }
        public RelayCommand AddSnapshotClick { get; }
        public ObservableCollection<VeldalinUser> PotentialAssignees { get; } = new ObservableCollection<VeldalinUser>();
        public ObservableCollection<VeldalinUser> MentionableUsers => lazyLoader.MentionableUsers;
        
        [ObservesLazyLoaderProperty]
        public bool LoadingAssignees => lazyLoader.LoadingAssignees;

        public string SnapshotButtonText
        {
            get => _snapshotButtonText;
            set => SetField(ref _snapshotButtonText, value);
        }

        public bool ShowInstructions
        {
            get => _showInstructions;
            set => SetField(ref _showInstructions, value);
        }

        public bool UpdateButtonEnabled
        {
            get => _updateButtonEnabled;
            set => SetField(ref _updateButtonEnabled, value);
        }

        public bool UpdateButtonLoading
        {
            get => _updateButtonLoading;
            set => SetField(ref _updateButtonLoading, value);
        }

        public bool ShowSpinner
        {
            get => _showSpinner;
            // Changing the spinner re-runs validation, so Update is disabled while a retake is
            // pending.
            set => SetField(ref _showSpinner, value, onChanged: _ => ValidateUpdateButton());
        }

        public string PathSnapshot
        {
            get => _pathSnapshot;
            set => SetField(ref _pathSnapshot, value);
        }

        public VeldalinUser Assignee
        {
            get => _assignee;
            set => SetField(ref _assignee, value, onChanged: _ => ValidateUpdateButton());
        }

        public string CommentBody
        {
            get => _commentBody;
            set => SetField(ref _commentBody, value);
        }

        public MentionableComment MentionableComment
        {
            get => _mentionableComment;
            set => SetField(ref _mentionableComment, value);
        }

        public ReassignViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            _issueUpdated = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Success,
                Message = Resources.IssueUpdatedSuccessfully,
                Timeout = true
            };
            _issueFailed = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorIssueUpdate,
                Timeout = true
            };
            _snapshotError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorCreatingSnapshots,
                ButtonText = Resources.Dismiss,
                Action = OnDismissSnapshotError
            };

            UpdateClick = new RelayCommand(_ => OnUpdateClick());
            CancelClick = new RelayCommand(_ => OnCancelClick());
            AddSnapshotClick = new RelayCommand(_ => OnAddSnapshotClick());

            SnapshotButtonText = Resources.Add;
            ShowInstructions = false;
            UpdateButtonEnabled = false;
            UpdateButtonLoading = false;

            _assignees = lazyLoader.Assignees;
            // PotentialAssignees is refilled from the shared assignee list each time that list
            // changes, leaving out the current user.
            _assignees.CollectionChanged += AssigneesOnCollectionChanged();
            lazyLoader.MentionableUsers.CollectionChanged += MentionableUsers_CollectionChanged;
        }
        private void MentionableUsers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raises a change for the pass-through property, so bindings re-read the collection
            // when users are added or removed.
            NotifyPropertyChanged(nameof(MentionableUsers));
        }

        private NotifyCollectionChangedEventHandler AssigneesOnCollectionChanged()
        {
            return (sender, args) =>
            {
                PotentialAssignees.Clear();
                foreach (var assignee in _assignees.Where(assignee => assignee.Id != lazyLoader.CurrentUser.Id))
                {
                    PotentialAssignees.Add(assignee);
                }
            };
        }

        private void OnDismissSnapshotError()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _snapshotError);
        }

        private void OnUpdateClick()
        {
            UpdateButtonLoading = true;
            
            // Clears a success item left on screen by an earlier update, because
            // FooterViewModel.MessageAdd ignores an add whose message is already showing.
            PubSub.Instance.Publish(Notification.MessageRemove, _issueUpdated);
            // Without a snapshot, the upload and the viewpoint post are skipped by calling the
            // next step directly with a null viewpoint and success.
            if (PathSnapshot == null)
            {
                OnPostBimViewpoint(null, true);
            }
            else
            {
                var fileMediator = new S3Mediator();
                // The outcome comes back in OnUploadPath, which matches it by this path.
                fileMediator.UploadPath(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, PathSnapshot, "image/png", "snapshot.png");
            }
        }

        private void OnCancelClick()
        {
            MoveBackToView();
        }

        private void OnAddSnapshotClick()
        {
            // The button text doubles as the toggle state. Remove detaches the snapshot and stops
            // listening to the document; Add captures a snapshot and starts listening.
            if (SnapshotButtonText == Resources.Remove)
            {
                PathSnapshot = null;
                _bimViewpoint = null;
                Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
                Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;

                SnapshotButtonText = Resources.Add;
            }
            else if (SnapshotButtonText == Resources.Add)
            {
                ShowInstructions = true;
                // A new temp file name is made on each attach, so each snapshot gets its own PNG.
                PathSnapshot = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

                // The snapshot is captured before subscribing, so the first image exists without
                // waiting for a viewpoint change.
                TakeSnapshot();
                Application.ActiveDocument.CurrentViewpoint.Changed += OnViewpointChanged;
                Application.ActiveDocument.TransactionEnded += OnViewpointChanged;

                SnapshotButtonText = Resources.Remove;
            }
        }

        private void ValidateUpdateButton()
        {
            // Update is enabled only when an assignee is chosen and no retake is pending.
            if (Assignee == null)
            {
                UpdateButtonEnabled = false;
            }
            else if (ShowSpinner)
            {
                UpdateButtonEnabled = false;
            }
            else
            {
                UpdateButtonEnabled = true;
            }
        }

        public void ViewChange(PluginView view)
        {
            _previousView = _currentView;
            _currentView = view;
            // Entering the view hooks the debounce tick. Any other view detaches the document
            // handlers, stops the timer and resets the form and snapshot state, so the next visit
            // starts empty.
            if (view == PluginView.Reassign)
            {
                _debounceTimer = NavisworksViews.GetDebounceTimer();
                _debounceTimer.Tick += DebounceComplete;
            }
            else
            {
                Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;
                Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;

                _debounceTimer?.Stop();
                _bimViewpoint = null;

                ShowSpinner = false;
                PathSnapshot = null;

                ShowInstructions = false;
                SnapshotButtonText = Resources.Add;

                Assignee = null;
                UpdateButtonEnabled = false;
                UpdateButtonLoading = false;
                MentionableComment = new MentionableComment();
                CommentBody = string.Empty;
            }
        }

        private void TakeSnapshot()
        {
            // Captures the view as sections, camera and redlines for the server and writes the
            // image to PathSnapshot; a retake overwrites both.
            var sections = NavisworksViews.GetClipPlanesJson(false);
            var camera = CameraConverter.ToBcfCamera(Application.ActiveDocument.CurrentViewpoint.CreateCopy().GetCamera(), false);
            var redlines = Application.ActiveDocument.ActiveView.GetRedlines();
            _bimViewpoint = new BimViewpoint
            {
                SectionsData = sections, CameraData = camera, RedlinesData = redlines,
                BimFileId = lazyLoader.BimFile.Id
            };
            NavisworksViews.TakeSnapshot(PathSnapshot);

            // The path string does not change on a retake, so the change is raised explicitly for
            // bindings to re-read the new image.
            NotifyPropertyChanged(nameof(PathSnapshot));
        }

        private void DebounceComplete(object sender, EventArgs e)
        {
            TakeSnapshot();
            // Stopping the timer makes one quiet period yield a single retake. Clearing the
            // spinner lets validation enable Update again.
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        private void OnViewpointChanged(object sender, EventArgs e)
        {
            ShowSpinner = true;
            // Stop then Start restarts the interval. Example: three quick camera moves give one
            // retake, one interval after the last move.
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        public void OnUploadPath(string path, string uuid, bool success)
        {
            if (_currentView != PluginView.Reassign)
            {
                return;
            }

            // Only the upload of this view's snapshot path continues the chain; other uploads are
            // ignored.
            if (PathSnapshot != null && PathSnapshot == path)
            {
                if (success)
                {
                    // The uploaded image's id is attached before the viewpoint is posted, and the
                    // result arrives in OnPostBimViewpoint.
                    _bimViewpoint.SnapshotUuid = uuid;

                    var bimViewpointMediator = new BimViewpointsMediator();
                    bimViewpointMediator.PostBimViewpoint(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimViewpoint);
                }
                else
                {
                    PubSub.Instance.Publish(Notification.MessageAdd, _snapshotError);
                    // A failed upload shows the persistent snapshot error and switches the screen
                    // to Details.
                    PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
                }
            }
        }

        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            if (_currentView != PluginView.Reassign)
            {
                return;
            }

            if (success)
            {
                // Keeps the server's viewpoint, which carries the Id and Snapshot used by the
                // association and activity steps. It is null here when no snapshot was attached.
                _bimViewpoint = bimViewpoint;
                
                var mediator = new IssuesMediator();
                mediator.PostIssueAssignment(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, lazyLoader.CurrentIssue.Id, Assignee.Id);
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _issueFailed);
                MoveBackToView();
            }
        }

        public void OnPostIssueAssignment(CoordinationIssueAssignment issueAssignment, bool success)
        {
            if (!success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _issueFailed);
                MoveBackToView();
            }
            else
            {
                _issueAssignment = issueAssignment;
                // The comment post is skipped only when there is neither a body nor a viewpoint.
                // So whenever a viewpoint exists, OnPostComment has a comment to link it to.
                if (CommentBody == null && _bimViewpoint == null)
                {
                    OnPostComment(null, true);
                }
                else
                {
                    var commentsMediator = new CommentsMediator();
                    // The body and mention ids come from MentionableComment, not CommentBody. The
                    // comment is attached to the new assignment by its Id under the item type
                    // CoordinationIssueAssignment.
                    commentsMediator.PostComment(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, new VeldalinComment
                    {
                        Body = MentionableComment.ConvertToCommentBody(), 
                        MentionIds = MentionableComment?.MentionIds.ToArray()
                    }, "CoordinationIssueAssignment", issueAssignment.Id);
                }
            }
        }

        public void OnPostComment(VeldalinComment comment, bool success)
        {
            if (_currentView != PluginView.Reassign)
            {
                return;
            }

            if (success)
            {
                _comment = comment;
                // With no viewpoint there is nothing to link, so the final step runs directly with
                // success.
                if (_bimViewpoint == null)
                {
                    OnPostBimViewpointAssociation(true);
                }
                else
                {
                    var bimViewpointsMediator = new BimViewpointsMediator();
                    bimViewpointsMediator.PostBimViewpointAssociation(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimViewpoint.Id, new VeldalinItem
                        {
                            ItemId = comment.Id, 
                            ItemType = "Comment"
                        });
                }
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _issueFailed);
                MoveBackToView();
            }
        }

        public void OnPostBimViewpointAssociation(bool success)
        {
            if (_currentView != PluginView.Reassign)
            {
                return;
            }

            if (success)
            {
                // Builds a local activity entry from data gathered along the chain, for publishing
                // as AddActivity. It relies on _issueAssignment, which was set in
                // OnPostIssueAssignment.
                var activityAssignment = new ActivityAssignment
                {
                    Id = -1,
                    CreatedAt = _issueAssignment.CreatedAt,
                    Details = new ActivityAssignmentDetails
                    {
                        NewAssignee = Assignee,
                        CreatedBy = lazyLoader.CurrentUser
                    }
                };

                if (_comment != null)
                {
                    // Rebuilds a mentionable form from the stored body and the known users to get
                    // the display text. IsOwner compares the comment's creator with the current
                    // user.
                    var mentionableComment = new MentionableComment(_comment.Body, lazyLoader.MentionableUsers);
                    activityAssignment.Details.Comment = new ActivityCommentDetails
                    {
                        Id = _comment.Id,
                        Body = mentionableComment.Text,
                        MentionableComment = mentionableComment, 
                        CreatedAt = _comment.CreatedAt,
                        UpdatedAt = _comment.UpdatedAt,
                        Creator = new VeldalinUser
                        {
                            Id = _comment.Creator.Id,
                            Name = _comment.Creator.Name
                        },
                        Viewpoints = new List<BimViewpoint>(),
                        HasViewpoints = true,
                        IsOwner = _comment.Creator.Id == lazyLoader.CurrentUser.Id
                    };
                }

                // A viewpoint means a comment was posted (see OnPostIssueAssignment), so
                // Details.Comment is set here. The viewpoint, snapshot included, is copied field
                // by field into a new object before being added.
                if (_bimViewpoint != null)
                {
                    var cloneBimViewpoint = new BimViewpoint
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

                    activityAssignment.Details.Comment.Viewpoints.Add(cloneBimViewpoint);
                }

                // The loading state is cleared first, then the success item, the activity and the
                // view change are published in that order.
                UpdateButtonLoading = false;
                PubSub.Instance.Publish(Notification.MessageAdd, _issueUpdated);
                PubSub.Instance.Publish(Notification.AddActivity, activityAssignment);
                MoveBackToView();
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _issueFailed);
                MoveBackToView();
            }
        }

        public void MoveBackToView()
        {
            // Returns to Details when the screen was opened from there, and to the list otherwise.
            if (_previousView == PluginView.Details)
            {
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
            }
            else
            {
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
            }
        }
    }
}

/*
 * Wraps one coordination issue as a bindable list row. The constructor copies the issue's fields
 * and the current user's id, then computes derived flags: group name, mark-as-complete, elevate
 * and due-date visibility. It reads these flags from the fields and from the PermissionsManager
 * singleton. The Status, DueDate, AssigneeCompany and CommentCount setters re-run the matching
 * updates through SetField callbacks, but IsElevateEnabled is computed only in the constructor.
 * ShowClose and ShowReopen are recomputed from Status on every read.
 */
using System;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public sealed class ListViewItemModel : BindableBase
    {
        /// <summary>
        /// Id of the signed-in user, compared with AssigneeId and CreatedBy.Id to decide
        /// mark-as-complete and elevate eligibility.
        /// </summary>
        private readonly long _currentUserId;
        /// <summary>
        /// True when the issue has at least one linked item; set once in the constructor, and any
        /// linked item turns elevation off.
        /// </summary>
        private readonly bool _hasRfis;

        public string AttachmentUrl { get; set; }
        public string AssigneeName { get; set; }
        public long AssigneeId { get; set; }
        public long CoordinationIssueFileId { get; set; }
        public long LocationId { get; set; }
        public DateTime? CreatedAt { get; }
        public string GroupName { get; set; }
        public Guid Guid { get; }
        public CoordinationIssueUser CreatedBy { get; set; }

        // Close is only available if Coordination Issues administrator and status is: open or ready_for_review or unblocked
        public bool ShowClose => PermissionsManager.Instance.IsCoordinationIssuesAdmin && (
            Status == "open" || Status == "ready_for_review" || Status == "unblocked");

        public string IssueType { get; set; }
        public string Priority { get; set; }
        public long TradeId { get; set; }

        // Reopen only available if state is closed
        public bool ShowReopen => Status == "closed" || Status == "moved_to_observation";

        // Have users with "Mark Issue as Complete" permissions can update the status of an Issue to "Ready For Review"
        public bool ShowMarkAsComplete
        {
            // Written only by UpdateShowMarkAsComplete, so a binding that sets it directly is
            // overwritten on the next Status change.
            get => _showMarkAsComplete;
            set => SetField(ref _showMarkAsComplete, value);
        }

        public bool IsElevateEnabled
        {
            get => _isElevateEnabled;
            set => SetField(ref _isElevateEnabled, value);
        }

        public int CommentCount
        {
            get => _commentCount;
            // The callback ties the counter's visibility to the new value, so 0 hides the counter
            // and 3 shows it.
            set => SetField(ref _commentCount, value, onChanged: _ => IsCommentCountVisible = value != 0);
        }


        public DateTime? DueDate
        {
            get => _dueDate;
            set => SetField(ref _dueDate, value, onChanged: _ => UpdateDueDateVisible());
        }

        public string Title
        {
            get => _title;
            set => SetField(ref _title, value);
        }

        public string Status
        {
            get => _status;
            // Equals is called on value, so Status must not be set to null. The callback sets
            // IsReleased first, then recomputes the mark-as-complete and due-date flags.
            set => SetField(ref _status, value, onChanged: _ =>
            {
                IsReleased = value.Equals("unblocked");
                UpdateShowMarkAsComplete();
                UpdateDueDateVisible();
            });
        }

        public string AssigneeCompany
        {
            get => _assigneeCompany;
            // Rebuilding GroupName here depends on AssigneeId, which the constructor assigns just
            // before AssigneeCompany so the grouping sees the right id.
            set => SetField(ref _assigneeCompany, value, onChanged: _ => UpdateGroupName());
        }

        public string Tooltip
        {
            get => _tooltip;
            set => SetField(ref _tooltip, value);
        }

        public long IssueNumber
        {
            get => _issueNumber;
            set => SetField(ref _issueNumber, value);
        }

        public long Id
        {
            get => _id;
            set => SetField(ref _id, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetField(ref _isLoading, value);
        }

        public bool IsError
        {
            get => _isError;
            set => SetField(ref _isError, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetField(ref _isVisible, value);
        }

        public bool IsResolved
        {
            get => _isResolved;
            set => SetField(ref _isResolved, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetField(ref _isActive, value);
        }

        public bool IsDueDateVisible
        {
            get => _isDueDateVisible;
            set => SetField(ref _isDueDateVisible, value);
        }

        public bool IsCommentCountVisible
        {
            get => _isCommentCountVisible;
            set => SetField(ref _isCommentCountVisible, value);
        }

        public bool IsReleased
        {
            get => _isReleased;
            set => SetField(ref _isReleased, value);
        }

        public bool IsMovedToObservation
        {
            get => _isMovedToObservation;
            set => SetField(ref _isMovedToObservation, value);
        }

        private string _tooltip = string.Empty;
        private bool _showMarkAsComplete;
        private bool _isElevateEnabled;
        private int _commentCount;
        private DateTime? _dueDate;
        private string _title;
        private string _status;
        private string _assigneeCompany;
        private long _issueNumber;
        private long _id;
        private bool _isLoading;
        private bool _isError;
        private bool _isVisible;
        private bool _isResolved;
        private bool _isActive;
        private bool _isDueDateVisible;
        private bool _isCommentCountVisible;
        private bool _isReleased;
        private bool _isMovedToObservation;

        /// <summary>
        /// Issue.Assignee, Location, Trade, Status and Attachments are all dereferenced, so none of
        /// them may be null. Setters run their callbacks while other fields are still unset, which
        /// is why every derived flag is recomputed once more at the end.
        /// </summary>
        public ListViewItemModel(CoordinationIssue issue, VeldalinUser user)
        {
            _currentUserId = user.Id;
            // A null assignee name falls back to the Unassigned resource; the id and company are
            // still copied as they are.
            AssigneeName = issue.Assignee.Name ?? Utilities.Properties.Resources.Unassigned;
            AssigneeId = issue.Assignee.Id;
            AssigneeCompany = issue.Assignee.CompanyName;
            CommentCount = issue.CommentsCount;
            // Prefers the id of the embedded file object and falls back to the flat
            // CoordinationIssueFileId when no object is attached.
            CoordinationIssueFileId = issue.CoordinationIssueFile?.Id ?? issue.CoordinationIssueFileId;
            CreatedBy = issue.CreatedBy;
            CreatedAt = issue.CreatedAt;
            DueDate = issue.DueDate;
            Guid = issue.Guid;
            Id = issue.Id;
            IsReleased = issue.Status.Equals("unblocked");
            IsMovedToObservation = issue.Status.Equals("moved_to_observation");
            IssueNumber = issue.IssueNumber;
            IssueType = issue.IssueType;
            LocationId = issue.Location.Id;
            Priority = issue.Priority;
            Status = issue.Status;
            Title = issue.Title;
            TradeId = issue.Trade.Id;

            // Only the first attachment is used, with Url preferred over Path. With no attachments
            // AttachmentUrl stays null.
            if (issue.Attachments.Length != 0 && issue.Attachments[0].Url != null)
            {
                AttachmentUrl = issue.Attachments[0].Url;
            }
            else if (issue.Attachments.Length != 0)
            {
                AttachmentUrl = issue.Attachments[0].Path;
            }

            _hasRfis = issue.LinkedItems != null && issue.LinkedItems.Length != 0;

            // These run after _hasRfis and CreatedBy are set. Elevation in particular needs both,
            // and setter callbacks fired earlier could not see them.
            UpdateGroupName();
            UpdateShowMarkAsComplete();
            UpdateElevateEnabled();
            UpdateDueDateVisible();
        }

        public void UpdateDueDateVisible()
        {
            // For example, a due date with status "open" is shown, while the same date with
            // "closed" or "moved_to_observation" is hidden; a null date is always hidden.
            IsDueDateVisible = DueDate != null && Status != "closed" && Status != "moved_to_observation";
        }

        private void UpdateElevateEnabled()
        {
            // True for blocked or unblocked issues, and in either state elevation is turned off.
            var enabled = Status == "blocked" || Status == "unblocked";
            // Admins pass this check regardless of role. An AssigneeId of 0 means no assignee and
            // never matches the current user.
            var isCreatorOrAssignee = PermissionsManager.Instance.IsCoordinationIssuesAdmin || CreatedBy.Id.Equals(_currentUserId) || (AssigneeId != 0 && AssigneeId.Equals(_currentUserId));
            // All four must hold. For example, the creator of an open issue with no linked items
            // and the elevate permission gets true; the same issue with one linked item gets
            // false.
            IsElevateEnabled = !_hasRfis && !enabled && isCreatorOrAssignee && PermissionsManager.Instance.IsElevateToRFIPermitted;
        }

        private void UpdateGroupName()
        {
            // Checked in order: no assignee gives Unassigned even when a company is set, and an
            // assignee with no company name gives NoCompany.
            if (AssigneeId == 0)
            {
                GroupName = Resources.Unassigned;
            }
            else if (string.IsNullOrEmpty(AssigneeCompany))
            {
                GroupName = Resources.NoCompany;
            }
            else
            {
                GroupName = AssigneeCompany;
            }
        }

        private void UpdateShowMarkAsComplete()
        {
            try
            {
                // For example, user 42 with the permission, assigned an "open" issue, gets true;
                // the same user on a "ready_for_review" issue, or anyone on an unassigned issue,
                // gets false.
                ShowMarkAsComplete = (AssigneeId != 0 
                                      && PermissionsManager.Instance.IsMarkIssueAsCompletePermitted)
                    && (_currentUserId.Equals(AssigneeId)
                        && (Status.Equals("open") || Status.Equals("unblocked")));
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown, so callers still receive
                // it.
                Console.WriteLine(e);
                throw;
            }
        }

    }
}

/*
 * Backs the details screen for a single coordination issue: it loads one issue into editable field
 * wrappers, saves edits back inline, and handles comments, menu actions and live updates.
 * UpdateIssueData copies a CoordinationIssue into the fields with _doInlineSave turned off, then
 * turns it back on. After that, any valid edit runs OnInlineSave, which compares the fields with
 * lazyLoader.CurrentIssue, writes them into that cached issue and publishes a PatchIssue
 * notification only when something differs. Comment posts and deletes go through mediators, and
 * their results return through the IOnPostComment, IOnDeleteComment and IOnPatchComment callbacks,
 * which show footer messages on failure. OnGetEvents applies pushed deletions and fetches changed
 * activities. ViewChange(Details) is the entry point that loads the lookup lists and reloads the
 * current issue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
  public class CIDetailsViewModel : BaseViewModel, IOnGetEvents, IOnGetUser, IOnSelectIssues, IOnDeleteComment,
    IOnPostComment, IOnPatchComment, IViewChange
  {
    #region Enums

    /// <summary>
    /// ActiveTab holds the ToString() names of these values, and TabClick stores whatever string
    /// the view passes, so the view's tab parameters must match these names exactly.
    /// </summary>
    public enum TabOptions
    {
      TabGeneral,
      TabActivity
    }

    #endregion

    #region Fields

    private readonly IConfigurableFieldSetsManager _configurableFieldSetsManager;
    /// <summary>
    /// Gate for OnInlineSave. It starts false, so nothing is patched before the first load.
    /// UpdateIssueData clears it while it assigns field values, so loading an issue never sends a
    /// patch for its own data.
    /// </summary>
    private bool _doInlineSave;
    /// <summary>
    /// Set by the description focus commands. While true, UpdateIssueData leaves Description.Value
    /// alone, so a refresh arriving mid-typing does not overwrite the text being edited.
    /// </summary>
    private bool _descriptionFocusedOn;
    /// <summary>
    /// Starts as an empty user until OnGetUser succeeds. Every creator and assignee check in the
    /// Update*Option methods and in IsReadOnly compares against this user's Id.
    /// </summary>
    private VeldalinUser _currentUser = new VeldalinUser();
    /// <summary>
    /// The last view passed to ViewChange. OnPostComment ignores results unless this is Details.
    /// </summary>
    private PluginView _currentView;


    // Saved actions to handle common UI activity actions
    private readonly FooterItemViewModel _failedActivityPost;
    private readonly FooterItemViewModel _failedActivityUpdate;
    private readonly FooterItemViewModel _failedActivityDelete;
    private readonly FooterItemViewModel _restrictedActivityUpdate;

    #endregion

    #region Constructors

    public CIDetailsViewModel(
      ILazyLoader lazyLoader,
      IVeldalinLogger logger,
      IConfigurableFieldSetsManager configurableFieldSetsManager)
      : base(
        lazyLoader,
        logger)
    {
      // The manager must be stored before SetupConfigurableFields runs, because that method reads
      // it and creates every field wrapper the rest of the class dereferences.
      _configurableFieldSetsManager = configurableFieldSetsManager;
      SetupConfigurableFields();

      _failedActivityDelete = new FooterItemViewModel
      {
        Icon = FooterItemIcon.Error,
        Message = Resources.ErrorDeleteComment,
        ButtonText = Resources.Dismiss,
        Action = OnDismissFailedDeleteComment
      };

      _failedActivityPost = new FooterItemViewModel
      {
        Icon = FooterItemIcon.Error,
        Message = Resources.ErrorPostComment,
        ButtonText = Resources.Dismiss,
        Action = OnDismissFailedPostComment
      };

      _failedActivityUpdate = new FooterItemViewModel
      {
        Icon = FooterItemIcon.Error,
        Message = Resources.ErrorUpdateComment,
        ButtonText = Resources.Dismiss,
        Action = OnDismissFailedUpdateComment
      };

      _restrictedActivityUpdate = new FooterItemViewModel
      {
        Icon = FooterItemIcon.Info,
        Message = Resources.ErrorEditActivityWeb,
        ButtonText = Resources.Dismiss,
        Action = OnDismissRestrictedActivityUpdate
      };

      // Commands that take a parameter cast it directly, so the view must bind the matching type:
      // ActivityComment, SnapshotViewModel, VeldalinActivity or string.
      BackClick = new RelayCommand(_ => OnBackClick());
      EditActivityClick = new RelayCommand(activity => OnEditActivityClick((ActivityComment)activity));
      DeleteActivityClick = new RelayCommand(activity => OnDeleteActivityClick((ActivityComment)activity));
      GoToRfiClick = new RelayCommand(_ => OnGoToRfiClick());
      GoToSnapshotClick = new RelayCommand(_ => OnGoToSnapshotClick());
      AssigneeChanged = new RelayCommand(_ => OnAssigneeChanged());
      DueDateChanged = new RelayCommand(_ => OnDueDateChanged());
      IssueTypeChanged = new RelayCommand(_ => OnIssueTypeChanged());
      LocationChanged = new RelayCommand(_ => OnLocationChanged());
      PriorityChanged = new RelayCommand(_ => OnPriorityChanged());
      TradeChanged = new RelayCommand(_ => OnTradeChanged());
      SnapshotClick = new RelayCommand(model => OnSnapshotClick((SnapshotViewModel)model));
      TabClick = new RelayCommand(param => OnTabClick((string)param));
      PostCommentClick = new RelayCommand(_ => OnPostCommentClick());
      AddSnapshotClick = new RelayCommand(_ => OnAddSnapshotClick());
      CommentViewpointClick = new RelayCommand(activity => OnCommentViewpointClick((VeldalinActivity)activity));
      LinkClick = new RelayCommand(url => NavigateToUrl((string)url));
      DescriptionGotFocus = new RelayCommand(_ => OnDescriptionGotFocus());
      DescriptionLostFocus = new RelayCommand(_ => OnDescriptionLostFocus());
      SubmitButtonEnabled = false;
      ShowSpinner = false;
      // The lookup collections belong to the lazy loader. These handlers re-raise a change for the
      // pass-through property, so bindings refresh when the loader fills or clears a list.
      lazyLoader.Activities.CollectionChanged += Activities_CollectionChanged;
      lazyLoader.Assignees.CollectionChanged += Assignees_CollectionChanged;
      lazyLoader.Locations.CollectionChanged += Locations_CollectionChanged;
      lazyLoader.MentionableUsers.CollectionChanged += MentionableUsers_CollectionChanged;
      lazyLoader.Trades.CollectionChanged += Trades_CollectionChanged;

      // Issue types never need to update from API, so hard-coding them here
      var keyValuePairs = new Dictionary<string, string>
      {
        { "building_code", Resources.BuildingCode },
        { "clash", Resources.Clash },
        { "client_feedback", Resources.ClientFeedback },
        { "constructability", Resources.Constructability },
        { "coordination", Resources.Coordination },
        { "design_review", Resources.DesignReview },
        { "existing_condition", Resources.ExistingCondition },
        { "requirement_change", Resources.RequirementChange }
      };
      // Sorting by the localized display text makes the list order follow the UI language rather
      // than the API keys.
      var orderedEnumerable = keyValuePairs.OrderBy(x => x.Value);
      IssueTypes = orderedEnumerable.ToDictionary(x => x.Key, x => x.Value);
      // "other" is added after the sorted entries, so it is appended last instead of being sorted
      // among them.
      IssueTypes.Add("other", Resources.Other);
    }

    #endregion

    #region Collection Changed Handlers

    /// <summary>
    /// Each of these handlers only re-raises the matching pass-through property name. The
    /// collection instance never changes, but the notification makes bound lists re-read it.
    /// </summary>
    private void Activities_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged(nameof(Activities));
    }

    private void Assignees_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged(nameof(Assignees));
    }

    private void Locations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged(nameof(Locations));
    }

    private void MentionableUsers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged(nameof(MentionableUsers));
    }

    private void Trades_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged(nameof(Trades));
    }

    #endregion

    #region Observables

    /// <summary>
    /// Rebuilt by UpdateIssueData. Entry 0 is the issue's first viewpoint snapshot (when present),
    /// followed by attachments whose URL differs from it. OnSnapshotClick keeps exactly one entry
    /// active.
    /// </summary>
    public ObservableCollection<SnapshotViewModel> Snapshots { get; } = new ObservableCollection<SnapshotViewModel>();

    public ObservableCollection<CoordinationIssueLinkedDrawing> LinkedDrawings { get; } =
      new ObservableCollection<CoordinationIssueLinkedDrawing>();

    public ObservableCollection<LinkedObservation> LinkedObservations { get; } =
      new ObservableCollection<LinkedObservation>();

    /// <summary>
    /// Keys are the API values stored in Priority.Value and sent in patches; values are the
    /// localized labels shown in the dropdown.
    /// </summary>
    public Dictionary<string, string> Priorities { get; } = new Dictionary<string, string>
    {
      { "low", Resources.PriorityLow },
      { "medium", Resources.PriorityMedium },
      { "high", Resources.PriorityHigh },
      { "critical", Resources.PriorityCritical }
    };

    #endregion

    #region Tooltips

    /// <summary>
    /// These are plain properties with no change notification. They are assigned by the
    /// Update*Option methods, which run during UpdateIssueData.
    /// </summary>
    public string TooltipClose { get; set; }
    public string TooltipDelete { get; set; }
    public string TooltipMoveToObservation { get; set; }
    public string TooltipElevateToRFI { get; set; }
    public string TooltipMarkAsComplete { get; set; }
    public string TooltipReassign { get; set; }

    #endregion

    #region Commands

    public RelayCommand DescriptionGotFocus { get; }
    public RelayCommand DescriptionLostFocus { get; }
    public RelayCommand BackClick { get; }
    public RelayCommand GoToRfiClick { get; }
    public RelayCommand GoToSnapshotClick { get; }
    public RelayCommand AssigneeChanged { get; }
    public RelayCommand DueDateChanged { get; }
    public RelayCommand IssueTypeChanged { get; }
    public RelayCommand LocationChanged { get; }
    public RelayCommand PriorityChanged { get; }
    public RelayCommand TradeChanged { get; }
    public RelayCommand SnapshotClick { get; }
    public RelayCommand TabClick { get; }
    public RelayCommand EditActivityClick { get; }
    public RelayCommand DeleteActivityClick { get; }
    public RelayCommand PostCommentClick { get; }
    public RelayCommand AddSnapshotClick { get; }
    public RelayCommand CommentViewpointClick { get; }
    public RelayCommand LinkClick { get; }

    #endregion

    #region Public Properties

    /// <summary>
    /// No notification is raised by the setter, so OnSnapshotClick raises PathSnapshot's change
    /// itself after assigning it.
    /// </summary>
    public string PathSnapshot { get; set; }

    #endregion

    #region Lazy Loadable Fields

    /// <summary>
    /// Pass-through views of the lazy loader's collections. The collection-changed handlers above
    /// raise their notifications.
    /// </summary>
    public ObservableCollection<VeldalinActivity> Activities => lazyLoader.Activities;

    public ObservableCollection<VeldalinUser> Assignees => lazyLoader.Assignees;

    public Dictionary<string, string> IssueTypes { get; }

    public ObservableCollection<VeldalinLocation> Locations => lazyLoader.Locations;

    public ObservableCollection<VeldalinUser> MentionableUsers => lazyLoader.MentionableUsers;

    public ObservableCollection<VeldalinTrade> Trades => lazyLoader.Trades;

    #endregion

    #region Lazy Load items

    /// <summary>
    /// Read straight from the lazy loader on every get; this class holds no copy of these values.
    /// </summary>
    [ObservesLazyLoaderProperty]
    public string ActivityCountLabel => lazyLoader.ActivityCountLabel;

    [ObservesLazyLoaderProperty]
    public bool LoadingAssignees => lazyLoader.LoadingAssignees;

    [ObservesLazyLoaderProperty]
    public bool LoadingLocations => lazyLoader.LoadingLocations;

    [ObservesLazyLoaderProperty]
    public bool LoadingTrades => lazyLoader.LoadingTrades;

    #endregion

    #region Configurable Fields

    /// <summary>
    /// The wrapper instances are created once in SetupConfigurableFields and never replaced
    /// elsewhere in this class. Edits change a wrapper's Value, and the *Changed commands and
    /// property-changed handlers then check IsValid before saving.
    /// </summary>
    private ConfigurableFieldProperty<VeldalinUser> _assignee;

    public ConfigurableFieldProperty<VeldalinUser> Assignee
    {
      get => _assignee;
      set => SetField(ref _assignee, value, nameof(Assignee));
    }

    private ConfigurableFieldProperty<string> _description;

    public ConfigurableFieldProperty<string> Description
    {
      get => _description;
      set => SetField(ref _description, value, nameof(Description));
    }

    private ConfigurableFieldProperty<DateTime?> _dueDate;

    public ConfigurableFieldProperty<DateTime?> DueDate
    {
      get => _dueDate;
      set => SetField(ref _dueDate, value, nameof(DueDate));
    }

    private ConfigurableFieldProperty<string> _issueType;

    public ConfigurableFieldProperty<string> IssueType
    {
      get => _issueType;
      set => SetField(ref _issueType, value, nameof(IssueType));
    }

    private ConfigurableFieldProperty<VeldalinLocation> _location;

    public ConfigurableFieldProperty<VeldalinLocation> Location
    {
      get => _location;
      set => SetField(ref _location, value, nameof(Location));
    }

    private ConfigurableFieldProperty<string> _priority;

    public ConfigurableFieldProperty<string> Priority
    {
      get => _priority;
      set => SetField(ref _priority, value, nameof(Priority));
    }

    private ConfigurableFieldProperty<string> _title;

    public ConfigurableFieldProperty<string> Title
    {
      get => _title;
      set => SetField(ref _title, value, nameof(Title));
    }

    private ConfigurableFieldProperty<VeldalinTrade> _trade;

    public ConfigurableFieldProperty<VeldalinTrade> Trade
    {
      get => _trade;
      set => SetField(ref _trade, value, nameof(Trade));
    }

    /// <summary>
    /// Plain properties, set only by UpdateIssueData, with no change notification of their own.
    /// </summary>
    public string CreatedBy { get; set; }

    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Show* flags decide whether a menu action appears at all. Enable* flags decide whether it can
    /// be clicked, with the matching Tooltip* text explaining a disabled state.
    /// </summary>
    private bool _enableMarkAsComplete;

    public bool EnableMarkAsComplete
    {
      get => _enableMarkAsComplete;
      set => SetField(ref _enableMarkAsComplete, value, nameof(EnableMarkAsComplete));
    }

    private bool _showClose;

    public bool ShowClose
    {
      get => _showClose;
      set => SetField(ref _showClose, value, nameof(ShowClose));
    }

    private bool _showElevateToRfi;

    public bool ShowElevateToRFI
    {
      get => _showElevateToRfi;
      set => SetField(ref _showElevateToRfi, value, nameof(ShowElevateToRFI));
    }

    private bool _showMoveToObservation;

    public bool ShowMoveToObservation
    {
      get => _showMoveToObservation;
      set => SetField(ref _showMoveToObservation, value, nameof(ShowMoveToObservation));
    }

    private bool _showMarkAsComplete;

    public bool ShowMarkAsComplete
    {
      get => _showMarkAsComplete;
      set => SetField(ref _showMarkAsComplete, value, nameof(ShowMarkAsComplete));
    }

    private bool _showReopen;

    public bool ShowReopen
    {
      get => _showReopen;
      set => SetField(ref _showReopen, value, nameof(ShowReopen));
    }

    private bool _showReassign;

    public bool ShowReassign
    {
      get => _showReassign;
      set => SetField(ref _showReassign, value, nameof(ShowReassign));
    }

    #endregion

    #region Private Properties

    private bool _activitiesChanged;

    /// <summary>
    /// OnPostComment sets this to false and then true, so the value actually changes on every post
    /// result instead of staying true after the first one.
    /// </summary>
    public bool ActivitiesChanged
    {
      get => _activitiesChanged;
      set => SetField(ref _activitiesChanged, value, nameof(ActivitiesChanged));
    }

    private bool _showSpinner;

    public bool ShowSpinner
    {
      get => _showSpinner;
      set => SetField(ref _showSpinner, value, nameof(ShowSpinner));
    }

    private bool _submitButtonEnabled;

    public bool SubmitButtonEnabled
    {
      get => _submitButtonEnabled;
      set => SetField(ref _submitButtonEnabled, value, nameof(SubmitButtonEnabled));
    }

    /// <summary>
    /// Holds the mention state of the draft comment. OnPostCommentClick reads its MentionIds, and
    /// ViewChange(Details) replaces it with a fresh instance.
    /// </summary>
    private MentionableComment _mentionableComment = new MentionableComment();

    public MentionableComment MentionableComment
    {
      get => _mentionableComment;
      set => SetField(ref _mentionableComment, value, nameof(MentionableComment));
    }

    /// <summary>
    /// The plain draft text. It drives the submit button and the emptiness check before posting,
    /// but the body actually posted is MentionableCommentBody.
    /// </summary>
    private string _commentBody = string.Empty;

    public string CommentBody
    {
      get => _commentBody;
      set
      {
        // Returning early on an unchanged value skips both the notification and the revalidation
        // of the submit button.
        if (_commentBody == value) return;
        SetField(ref _commentBody, value, nameof(CommentBody));
        ValidateCommentBody();
      }
    }

    /// <summary>
    /// The comment body sent to the API in OnPostCommentClick, kept alongside CommentBody by the
    /// view.
    /// </summary>
    private string _mentionableCommentBody = string.Empty;

    public string MentionableCommentBody
    {
      get => _mentionableCommentBody;
      set => SetField(ref _mentionableCommentBody, value, nameof(MentionableCommentBody));
    }


    /// <summary>
    /// Every view change other than Details, Reassign, EditComment and CreateCommentViewpoint
    /// resets this to the General tab.
    /// </summary>
    private string _activeTab = TabOptions.TabGeneral.ToString();

    public string ActiveTab
    {
      get => _activeTab;
      set => SetField(ref _activeTab, value, nameof(ActiveTab));
    }

    private bool _enableClose;

    public bool EnableClose
    {
      get => _enableClose;
      set => SetField(ref _enableClose, value, nameof(EnableClose));
    }

    private bool _enableMoveToObservation;

    public bool EnableMoveToObservation
    {
      get => _enableMoveToObservation;
      set => SetField(ref _enableMoveToObservation, value, nameof(EnableMoveToObservation));
    }

    private bool _enableElevateToRFI;

    public bool EnableElevateToRFI
    {
      get => _enableElevateToRFI;
      set => SetField(ref _enableElevateToRFI, value, nameof(EnableElevateToRFI));
    }

    private bool _enableDelete;

    public bool EnableDelete
    {
      get => _enableDelete;
      set => SetField(ref _enableDelete, value, nameof(EnableDelete));
    }

    private bool _enableReassign;

    public bool EnableReassign
    {
      get => _enableReassign;
      set => SetField(ref _enableReassign, value, nameof(EnableReassign));
    }

    private bool _isDeleted;

    public bool IsDeleted
    {
      get => _isDeleted;
      set => SetField(ref _isDeleted, value, nameof(IsDeleted));
    }

    private bool _isClosed;

    public bool IsClosed
    {
      get => _isClosed;
      set => SetField(ref _isClosed, value, nameof(IsClosed));
    }

    private bool _isLoading;

    public bool IsLoading
    {
      get => _isLoading;
      set => SetField(ref _isLoading, value, nameof(IsLoading));
    }

    private bool _isError;

    public bool IsError
    {
      get => _isError;
      set => SetField(ref _isError, value, nameof(IsError));
    }

    private bool _isReadOnly;

    public bool IsReadOnly
    {
      get => _isReadOnly;
      set => SetField(ref _isReadOnly, value, nameof(IsReadOnly));
    }

    /// <summary>
    /// The getter always returns null, so the bound selector never keeps a selected item. Each
    /// assignment from the view is treated as a one-off action and dispatched by
    /// OnMenuItemSelected.
    /// </summary>
    public ComboBoxItem MenuItemSelected
    {
      get => null;
      set => OnMenuItemSelected(value);
    }

    private string _issueTitle = string.Empty;

    public string IssueTitle
    {
      get => _issueTitle;
      set => SetField(ref _issueTitle, value, nameof(IssueTitle));
    }

    /// <summary>
    /// The working copy of the issue status. Menu actions change it before calling OnInlineSave,
    /// which compares it with CurrentIssue.Status to decide PatchStatus. MarkAsComplete and
    /// Reassign options read it.
    /// </summary>
    private string _status;

    public string Status
    {
      get => _status;
      set => SetField(ref _status, value, nameof(Status));
    }

    /// <summary>
    /// Cleared on every load and then set from the first linked item, so an issue with no links
    /// shows no RFI data.
    /// </summary>
    private CoordinationIssueLinkedItemData _rfiData;

    public CoordinationIssueLinkedItemData RfiData
    {
      get => _rfiData;
      set => SetField(ref _rfiData, value, nameof(RfiData));
    }

    private string _rfiTitle;

    public string RfiTitle
    {
      get => _rfiTitle;
      set => SetField(ref _rfiTitle, value, nameof(RfiTitle));
    }

    #endregion

    #region Configurable Fields

    /// <summary>
    /// Creates each field wrapper with its field-set configuration, an empty default value and a
    /// validator; for example, Title starts as "" and fails StringNotEmptyValueValidator until a
    /// value is loaded. If a KeyNotFoundException is raised, it is logged and the remaining steps,
    /// including the event subscriptions at the end, do not run.
    /// </summary>
    private void SetupConfigurableFields()
    {
      try
      {
        var coordinationIssueFields = _configurableFieldSetsManager.GetCoordinationIssueFields();

        Assignee = new ConfigurableFieldProperty<VeldalinUser>(coordinationIssueFields.Assignee,
          new VeldalinUser(),
          new VeldalinUserHasActualIdValidator());

        Description = new ConfigurableFieldProperty<string>(coordinationIssueFields.Description,
          string.Empty,
          new StringNotEmptyValueValidator());

        DueDate = new ConfigurableFieldProperty<DateTime?>(coordinationIssueFields.DueDate,
          null,
          new ObjectNotNullValidator<DateTime?>());

        IssueType = new ConfigurableFieldProperty<string>(coordinationIssueFields.IssueType,
          string.Empty,
          new StringNotEmptyValueValidator());

        Location = new ConfigurableFieldProperty<VeldalinLocation>(coordinationIssueFields.Location,
          new VeldalinLocation(),
          new VeldalinLocationHasActualIdValidator());

        Priority = new ConfigurableFieldProperty<string>(coordinationIssueFields.Priority,
          string.Empty,
          new StringNotEmptyValueValidator());

        Title = new ConfigurableFieldProperty<string>(coordinationIssueFields.Title,
          string.Empty,
          new StringNotEmptyValueValidator());

        Trade = new ConfigurableFieldProperty<VeldalinTrade>(coordinationIssueFields.Trade,
          new VeldalinTrade(),
          new VeldalinTradeHasActualIdValidator());

        // Description and Title save on their wrapper's "Value" change rather than through a view
        // command like the other fields.
        Description.PropertyChanged += OnDescriptionPropertyChanged;
        Title.PropertyChanged += OnTitlePropertyChanged;
        // When the field sets change, the existing wrappers are reconfigured in place rather than
        // replaced, so bindings and current values are kept.
        _configurableFieldSetsManager.ConfigurableFieldSetsChanged += (sender, e) => UpdateConfigurableFields();
      }
      catch (KeyNotFoundException ex)
      {
        _logger.Error(ex, ex.Message);
      }
    }

    /// <summary>
    /// UpdateField swaps only the configuration on each existing wrapper. A KeyNotFoundException
    /// from the lookup is logged and leaves every wrapper's configuration unchanged.
    /// </summary>
    private void UpdateConfigurableFields()
    {
      try
      {
        var coordinationIssueFields = _configurableFieldSetsManager.GetCoordinationIssueFields();
        Assignee.UpdateField(coordinationIssueFields.Assignee);
        Description.UpdateField(coordinationIssueFields.Description);
        DueDate.UpdateField(coordinationIssueFields.DueDate);
        IssueType.UpdateField(coordinationIssueFields.IssueType);
        Location.UpdateField(coordinationIssueFields.Location);
        Priority.UpdateField(coordinationIssueFields.Priority);
        Title.UpdateField(coordinationIssueFields.Title);
        Trade.UpdateField(coordinationIssueFields.Trade);
      }
      catch (KeyNotFoundException ex)
      {
        _logger.Error(ex, ex.Message);
      }
    }

    /// <summary>
    /// Activities are cleared first so the previous issue's feed is not shown while the new one
    /// loads. The feed is then requested for lazyLoader.CurrentIssue, which UpdateIssueData has
    /// just replaced; for a null issue, UpdateIssueData returns early and the feed is fetched for
    /// the issue already current.
    /// </summary>
    public void SetupIssue(CoordinationIssue issue)
    {
      lazyLoader.ClearActivities();
      UpdateIssueData(issue);
      new CoordinationIssueActivitiesMediator().GetIssueFeed(lazyLoader.BimFile.CompanyId,
        lazyLoader.BimFile.ProjectId,
        lazyLoader.CurrentIssue.Id);
    }

    #endregion

    #region View Items Methods

    /// <summary>
    /// Whitespace-only drafts are ignored. The submit button and spinner are flipped here, and
    /// OnPostComment hides the spinner once the result arrives. Mention ids are taken from
    /// MentionableComment, and become null when that object is null.
    /// </summary>
    private void OnPostCommentClick()
    {
      if (CommentBody.Trim().Length <= 0)
      {
        return;
      }

      SubmitButtonEnabled = false;
      ShowSpinner = true;
      new CommentsMediator().PostComment(lazyLoader.BimFile.CompanyId,
        lazyLoader.BimFile.ProjectId,
        new VeldalinComment
        {
          Body = MentionableCommentBody,
          MentionIds = MentionableComment?.MentionIds.ToArray()
        },
        lazyLoader.CurrentIssue.Id);
      // The draft is cleared as soon as the request is sent. The setter's validation then keeps
      // the submit button disabled.
      CommentBody = string.Empty;
    }

    private void OnTabClick(string tab)
    {
      ActiveTab = tab;
    }

    /// <summary>
    /// Dispatches on the selected item's Name. Close and MarkAsComplete set Status, save it inline
    /// (publishing a patch when it differs from the cached issue) and return to the list. Reopen
    /// saves without leaving. Delete switches to the list before publishing DeleteIssue with the
    /// cached issue. The remaining names only switch views and leave the work to the target view.
    /// Unmatched names do nothing.
    /// </summary>
    private void OnMenuItemSelected(ComboBoxItem item)
    {
      switch (item.Name)
      {
        case "Close":
          Status = "closed";
          OnInlineSave();
          PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
          break;
        case "MarkAsComplete":
          Status = "ready_for_review";
          OnInlineSave();
          PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
          break;
        case "Reopen":
          // For example, an issue with one linked item is reopened as "unblocked", and one with a
          // null or empty LinkedItems array as "open".
          Status = lazyLoader.CurrentIssue.LinkedItems is null
                   || lazyLoader.CurrentIssue.LinkedItems.Length == 0
            ? "open"
            : "unblocked";
          OnInlineSave();
          break;
        case "Delete":
          PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
          PubSub.Instance.Publish(Notification.DeleteIssue, lazyLoader.CurrentIssue);
          break;
        case "MoveToObservation":
          PubSub.Instance.Publish(Notification.ViewChange, PluginView.Observation);
          break;
        case "ElevateToRFI":
          PubSub.Instance.Publish(Notification.ViewChange, PluginView.Rfi);
          break;
        case "Reassign":
          PubSub.Instance.Publish(Notification.ViewChange, PluginView.Reassign);
          break;
      }
    }

    private void OnAssigneeChanged()
    {
      if (Assignee.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnDescriptionGotFocus()
    {
      _descriptionFocusedOn = true;
    }

    private void OnDescriptionLostFocus()
    {
      _descriptionFocusedOn = false;
    }

    private void OnDescriptionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Value" && Description.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnDueDateChanged()
    {
      if (DueDate.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnIssueTypeChanged()
    {
      if (IssueType.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnLocationChanged()
    {
      if (Location.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnPriorityChanged()
    {
      if (Priority.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnTitlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Value" && Title.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnTradeChanged()
    {
      if (Trade.IsValid)
      {
        OnInlineSave();
      }
    }

    private void OnBackClick()
    {
      PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
    }

    private void OnEditActivityClick(ActivityComment activity)
    {
      if (activity.Details.HasAttachments)
      {
        PubSub.Instance.Publish(Notification.MessageAdd, _restrictedActivityUpdate);
      }
      else
      {
        PubSub.Instance.Publish(Notification.EditActivity, activity);
        PubSub.Instance.Publish(Notification.ViewChange, PluginView.EditComment);
      }
    }

    private void OnDeleteActivityClick(ActivityComment activity)
    {
      if (activity.Type == "comment")
      {
        new CommentsMediator().DeleteComment(lazyLoader.BimFile.CompanyId,
          lazyLoader.BimFile.ProjectId,
          activity.Details.Id,
          lazyLoader.CurrentIssue.Id);
      }
    }

    private void OnInlineSave()
    {
      // Three cases skip the save entirely: a load in progress (_doInlineSave false), a Title that
      // fails validation (even if the edited field is valid), and an issue that OnGetEvents has
      // flagged as deleted.
      if (!_doInlineSave || !Title.IsValid || IsDeleted)
      {
        return;
      }

      // The assignee differs when the field is cleared but the issue still has a non-zero assignee
      // id, or when the ids differ. If the cached issue has no assignee object, a set field counts
      // as a change.
      var assigneeUpdateRequired = (Assignee.Value is null && lazyLoader.CurrentIssue.Assignee is object &&
                                    lazyLoader.CurrentIssue.Assignee.Id != 0) || (Assignee.Value is object &&
        (lazyLoader.CurrentIssue.Assignee is null ||
        !(lazyLoader.CurrentIssue.Assignee.Id == Assignee.Value.Id)));

      // A missing Location on the cached issue is treated as id 0. Writing back at the end of this
      // method always leaves a non-null object there.
      var locationUpdateRequired = (Location.Value is null && (lazyLoader.CurrentIssue.Location?.Id ?? 0) != 0) ||
                                   (Location.Value is object &&
                                    (lazyLoader.CurrentIssue.Location?.Id ?? 0) != Location.Value.Id);

      // The same rule as Location. For example, a cleared field against a cached trade id of 5
      // needs an update, while a cleared field against a missing or id-0 cached trade does not.
      var tradeUpdateRequired = (Trade.Value is null && (lazyLoader.CurrentIssue.Trade?.Id ?? 0) != 0) ||
                                (Trade.Value is object &&
                                 (lazyLoader.CurrentIssue.Trade?.Id ?? 0) != Trade.Value.Id);

      // Create coordination issue patch object
      var patch = new CoordinationIssuePatch
      {
        // Get the patch values
        AssigneeId = Assignee.Value?.Id,
        Description = Description.Value,
        DueDate = DueDate.Value,
        Guid = lazyLoader.CurrentIssue.Guid,
        Id = lazyLoader.CurrentIssue.Id,
        IssueType = IssueType.Value,
        LocationId = Location.Value?.Id,
        Priority = Priority.Value,
        Status = Status,
        Title = Title.Value,
        TradeId = Trade.Value?.Id,
        // Determines PATCH fields
        PatchAssigneeId = Assignee.IsValid && assigneeUpdateRequired,
        PatchDescription = Description.IsValid && lazyLoader.CurrentIssue.Description != Description.Value,
        PatchDueDate = DueDate.IsValid && lazyLoader.CurrentIssue.DueDate != DueDate.Value,
        PatchIssueType = IssueType.IsValid && lazyLoader.CurrentIssue.IssueType != IssueType.Value,
        PatchLocationId = Location.IsValid && locationUpdateRequired,
        PatchPriority = Priority.IsValid && lazyLoader.CurrentIssue.Priority != Priority.Value,
        PatchStatus = lazyLoader.CurrentIssue.Status != Status,
        PatchTitle = Title.IsValid && lazyLoader.CurrentIssue.Title != Title.Value,
        PatchTradeId = Trade.IsValid && tradeUpdateRequired
      };

      // Only update properties that need updates
      lazyLoader.CurrentIssue.Assignee = new CoordinationIssueUser
      {
        Id = Assignee.Value?.Id ?? 0, CompanyName = Assignee.Value?.Company ?? string.Empty
      };

      // Every field is written into the cached issue before the publish check, whether or not a
      // patch is sent, so the next save compares against these values. A cleared Assignee is
      // stored as id 0, which is why the assignee comparison treats a cached id of 0 as "no
      // assignee".
      lazyLoader.CurrentIssue.Location = new CoordinationIssueLocation { Id = Location.Value?.Id ?? 0 };
      lazyLoader.CurrentIssue.Trade = new CoordinationIssueTrade { Id = Trade.Value?.Id ?? 0 };
      lazyLoader.CurrentIssue.Description = Description.Value;
      lazyLoader.CurrentIssue.DueDate = DueDate.Value;
      lazyLoader.CurrentIssue.IssueType = IssueType.Value;
      lazyLoader.CurrentIssue.Priority = Priority.Value;
      lazyLoader.CurrentIssue.Status = Status;
      lazyLoader.CurrentIssue.Title = Title.Value;
      // A patch goes out only if at least one flag is set. For example, picking the priority the
      // issue already has sets no flag, so nothing is published.
      if (patch.PatchAssigneeId || patch.PatchDescription || patch.PatchDueDate ||
          patch.PatchIssueType || patch.PatchLocationId || patch.PatchPriority ||
          patch.PatchStatus || patch.PatchTitle || patch.PatchTradeId)
      {
        PubSub.Instance.Publish(Notification.PatchIssue, patch);
      }
    }

    /// <summary>
    /// Passes the current draft text and mention state to the viewpoint-creation view before
    /// switching to it. ViewChange leaves the tab alone for that view.
    /// </summary>
    private void OnAddSnapshotClick()
    {
      PubSub.Instance.Publish(Notification.CreateCommentViewpoint, CommentBody, MentionableComment);
      PubSub.Instance.Publish(Notification.ViewChange, PluginView.CreateCommentViewpoint);
    }

    /// <summary>
    /// Deactivates every snapshot before activating the chosen one, so exactly one stays active,
    /// then points PathSnapshot at its image.
    /// </summary>
    private void OnSnapshotClick(SnapshotViewModel model)
    {
      foreach (var snapshot in Snapshots)
      {
        snapshot.IsActive = false;
      }

      model.IsActive = true;
      PathSnapshot = model.Path;
      NotifyPropertyChanged(nameof(PathSnapshot));
      NotifyPropertyChanged(nameof(Snapshots));
    }

    /// <summary>
    /// Only comment and assignment activities are handled, and both branches are type tests, so at
    /// most one runs. Each uses the first entry of the viewpoints array; any other activity type
    /// does nothing.
    /// </summary>
    private void OnCommentViewpointClick(VeldalinActivity activity)
    {
      // If type is Comment and viewpoint count > 1.
      if (activity is ActivityComment activityComment && activityComment.Details.HasViewpoints)
      {
        // move to that viewpoint (the most recent viewpoint).
        NavisworksViews.MoveToViewpoint(
          activityComment.Details.Viewpoints[0].CameraData,
          activityComment.Details.Viewpoints[0].SectionsData,
          activityComment.Details.Viewpoints[0].RedlinesData);
      }

      // if type is Assignment and viewpoint count > 1.
      if (activity is ActivityAssignment activityAssignment && activityAssignment.Details.Comment.HasViewpoints)
      {
        // move to that viewpoint (the most recent viewpoint).
        NavisworksViews.MoveToViewpoint(
          activityAssignment.Details.Comment.Viewpoints[0].CameraData,
          activityAssignment.Details.Comment.Viewpoints[0].SectionsData,
          activityAssignment.Details.Comment.Viewpoints[0].RedlinesData);
      }
    }

    /// <summary>
    /// Uses the MoveToViewpoint overload that takes the whole cached issue rather than separate
    /// camera, section and redline data.
    /// </summary>
    private void OnGoToSnapshotClick()
    {
      NavisworksViews.MoveToViewpoint(lazyLoader.CurrentIssue);
    }

    /// <summary>
    /// Opens the URL of the first linked item only. With no current issue or an empty link list,
    /// nothing happens.
    /// </summary>
    private void OnGoToRfiClick()
    {
      if (lazyLoader.CurrentIssue is null || !lazyLoader.CurrentIssue.LinkedItems.Any())
      {
        return;
      }

      NavigateToUrl(lazyLoader.CurrentIssue.LinkedItems[0].ItemUrl);
    }

    /// <summary>
    /// Only absolute http or https URLs are opened. A null, relative or other-scheme value returns
    /// without doing anything, because Uri.TryCreate fails or the scheme check rejects it.
    /// </summary>
    private static void NavigateToUrl(string itemUrl)
    {
      if (!Uri.TryCreate(itemUrl, UriKind.Absolute, out var uri) ||
          (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
      {
        return;
      }

      Process.Start(uri.AbsoluteUri);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// A failed request keeps the previous user. The new id affects the permission options only on
    /// the next UpdateIssueData, since nothing is recomputed here.
    /// </summary>
    public void OnGetUser(VeldalinUser user, bool success)
    {
      if (success)
      {
        _currentUser = user;
      }
    }

    /// <summary>
    /// Refreshes the screen only when the returned batch contains the issue currently open, matched
    /// by Id. Other issues in the batch are ignored.
    /// </summary>
    public void OnSelectIssues(CoordinationIssue[] selectedIssues, bool success)
    {
      if (lazyLoader.CurrentIssue is null)
      {
        return;
      }

      var selectedIssue = Array.Find(selectedIssues, i => i.Id == lazyLoader.CurrentIssue.Id);
      if (selectedIssue is object)
      {
        UpdateIssueData(selectedIssue);
      }
    }

    /// <summary>
    /// Walks the pushed events in order. A delete of the current issue flags IsDeleted, which
    /// blocks further inline saves. Activity deletes are removed by id. Activity creates and
    /// updates are collected and fetched in one request. For example, events [create 11,
    /// activity-delete 9, update 12] remove activity 9 and then fetch [11, 12].
    /// </summary>
    public void OnGetEvents(VeldalinEvent[] events, bool success)
    {
      if (lazyLoader.CurrentIssue is null)
      {
        return;
      }

      var selectedFeedEventIds = new List<long>();
      foreach (var veldalinEvent in events)
      {
        if (string.IsNullOrWhiteSpace(veldalinEvent.ResourceName))
        {
          continue;
        }

        // The issue delete only applies when its ResourceId matches the open issue. The activity
        // branches below check no issue id.
        if (veldalinEvent.ResourceName == "coordination-issue:delete:v1.0" &&
            veldalinEvent.ResourceId == lazyLoader.CurrentIssue.Id)
        {
          IsDeleted = true;
        }
        else if (veldalinEvent.ResourceName == "coordination-issue-activity:delete:v1.0")
        {
          lazyLoader.RemoveActivity(veldalinEvent.ResourceId);
        }
        else if (veldalinEvent.ResourceName == "coordination-issue-activity:create:v1.0" ||
                 veldalinEvent.ResourceName == "coordination-issue-activity:update:v1.0")
        {
          selectedFeedEventIds.Add(veldalinEvent.ResourceId);
        }
      }

      if (selectedFeedEventIds.Count > 0)
      {
        new CoordinationIssueActivitiesMediator().OnSelectFeed(lazyLoader.BimFile.CompanyId,
          lazyLoader.BimFile.ProjectId,
          selectedFeedEventIds.ToArray(),
          lazyLoader.CurrentIssue.Id);
      }
    }

    private void OnDismissFailedPostComment()
    {
      PubSub.Instance.Publish(Notification.MessageRemove, _failedActivityPost);
    }

    private void OnDismissFailedUpdateComment()
    {
      PubSub.Instance.Publish(Notification.MessageRemove, _failedActivityUpdate);
    }

    private void OnDismissFailedDeleteComment()
    {
      PubSub.Instance.Publish(Notification.MessageRemove, _failedActivityDelete);
    }

    private void OnDismissRestrictedActivityUpdate()
    {
      PubSub.Instance.Publish(Notification.MessageRemove, _restrictedActivityUpdate);
    }

    /// <summary>
    /// CurrentIssue is replaced first because every Update*Option method reads it. Inline saving is
    /// off from here until the end, so assigning the fields below sends no patch.
    /// </summary>
    private void UpdateIssueData(CoordinationIssue issue)
    {
      if (issue is null)
      {
        return;
      }

      lazyLoader.CurrentIssue = issue;
      _doInlineSave = false;

      // Reset to null before matching, so a value from the previous issue is not kept when no
      // loaded entry has the issue's id. The same applies to Trade and Assignee below; a list that
      // has not loaded yet also leaves the field null.
      Location.Value = null;
      foreach (var location in lazyLoader.Locations)
      {
        if (location.Id != issue.Location?.Id)
        {
          continue;
        }

        Location.Value = location;
        break;
      }

      Trade.Value = null;
      foreach (var trade in lazyLoader.Trades)
      {
        if (trade.Id != issue.Trade?.Id)
        {
          continue;
        }

        Trade.Value = trade;
        break;
      }

      Assignee.Value = null;
      foreach (var assignee in lazyLoader.Assignees)
      {
        if (assignee.Id != issue.Assignee?.Id)
        {
          continue;
        }

        Assignee.Value = assignee;
        break;
      }

      // Skipped while the description box has focus, so a live refresh does not replace text being
      // typed.
      if (!_descriptionFocusedOn)
      {
        Description.Value = issue.Description;
      }

      DueDate.Value = issue.DueDate;
      IssueType.Value = issue.IssueType;
      Priority.Value = issue.Priority;
      Title.Value = issue.Title;
      // issue.CreatedBy must be non-null; it is dereferenced here and in the IsReadOnly and option
      // checks below.
      CreatedBy = issue.CreatedBy.Name;
      CreatedAt = issue.CreatedAt;
      Status = issue.Status;
      // For example, IssueNumber 42 becomes the localized word for issue followed by " #42".
      IssueTitle = $"{Resources.Issue} #{issue.IssueNumber}";
      RfiData = null;
      // These run after Status is assigned, because the MarkAsComplete and Reassign options read
      // the Status field while the others read CurrentIssue.Status; both hold the same value at
      // this point.
      UpdateCloseOption();
      UpdateDeleteOption();
      UpdateElevateToRFIOption();
      UpdateMoveToObservationOption();
      UpdateMarkAsCompleteOption();
      UpdateReopenOption();
      UpdateReassignOption();

      if (issue.LinkedItems?.Length > 0)
      {
        // An empty RFI number shows the draft label; otherwise the number is prefixed with "#",
        // for example "#17".
        RfiTitle = issue.LinkedItems[0].ItemData.Number == string.Empty
          ? Resources.DraftRfi
          : "#" + issue.LinkedItems[0].ItemData.Number;
        RfiData = issue.LinkedItems[0].ItemData;
      }

      LinkedObservations.Clear();
      if (issue.LinkedObservations?.Length > 0)
      {
        foreach (var observation in issue.LinkedObservations)
        {
          LinkedObservations.Add(observation);
        }
      }

      LinkedDrawings.Clear();
      if (issue.LinkedDrawings?.Length > 0)
      {
        foreach (var drawing in issue.LinkedDrawings)
        {
          LinkedDrawings.Add(drawing);
        }
      }

      // A fresh load clears a deletion flag that an earlier event may have set.
      IsDeleted = false;
      IsClosed = Status == "closed";
      // Read-only when the user is neither an admin nor the creator, or when the status is
      // "moved_to_observation" or "closed". For example, an admin viewing a closed issue still
      // gets a read-only screen.
      IsReadOnly = (!PermissionsManager.Instance.IsCoordinationIssuesAdmin &&
                    !issue.CreatedBy.Id.Equals(_currentUser.Id)) ||
                   issue.Status == "moved_to_observation" ||
                   issue.Status == "closed";

      // The first viewpoint's snapshot becomes entry 0 and the active one. Attachments follow with
      // Index equal to their position, and any attachment whose URL equals PathSnapshot is skipped
      // so the viewpoint image is not listed twice.
      Snapshots.Clear();
      if (issue.Viewpoints?.Length > 0)
      {
        PathSnapshot = issue.Viewpoints[0].Snapshot.Url;
        Snapshots.Add(new SnapshotViewModel
        {
          Path = issue.Viewpoints[0].Snapshot.Url,
          Index = 0
        });
        Snapshots.First().IsActive = true;
      }

      // Update snapshots
      if (issue.Attachments?.Length > 0)
      {
        foreach (var attachment in issue.Attachments)
        {
          if (attachment.Url == PathSnapshot)
          {
            continue;
          }

          var snapshotModel = new SnapshotViewModel
          {
            Path = attachment.Url,
            Index = Snapshots.Count
          };
          Snapshots.Add(snapshotModel);
        }
      }

      // Inline saving is re-enabled only after every field is loaded, so only edits made after
      // this point produce patches.
      NotifyPropertyChanged(nameof(Snapshots));
      _doInlineSave = true;
      IsLoading = false;
    }

    /// <summary>
    /// Hidden for non-admins and for closed or moved issues. Otherwise it is shown, and disabled
    /// with the "elevated" tooltip when the status is "blocked".
    /// </summary>
    private void UpdateCloseOption()
    {
      if (!PermissionsManager.Instance.IsCoordinationIssuesAdmin ||
          lazyLoader.CurrentIssue.Status == "closed" ||
          lazyLoader.CurrentIssue.Status == "moved_to_observation")
      {
        ShowClose = false;
        return;
      }

      ShowClose = true;
      TooltipClose = null;

      var allowedToClose = lazyLoader.CurrentIssue.Status != "blocked" &&
                           lazyLoader.CurrentIssue.Status != "closed" &&
                           lazyLoader.CurrentIssue.Status != "moved_to_observation";

      EnableClose = allowedToClose;

      if (lazyLoader.CurrentIssue.Status == "blocked")
      {
        TooltipClose = Resources.IssueCannotCloseBecauseElevated;
      }
    }

    /// <summary>
    /// Enabled for admins and for the issue's creator; anyone else gets a disabled item with an
    /// explanatory tooltip.
    /// </summary>
    private void UpdateDeleteOption()
    {
      if (PermissionsManager.Instance.IsCoordinationIssuesAdmin ||
          lazyLoader.CurrentIssue.CreatedBy.Id.Equals(_currentUser.Id))
      {
        EnableDelete = true;
        TooltipDelete = null;
      }
      else
      {
        EnableDelete = false;
        TooltipDelete = Resources.IssueCannotDeleteBecauseCreatedByDifferentUser;
      }
    }

    /// <summary>
    /// Hidden for closed or moved issues. Only the first branch sets ShowMoveToObservation to true;
    /// the other branches change the tooltip and Enable flag and leave visibility as it was. For
    /// example, an admin on an "open" issue without IsMoveToObservationPermitted falls through to
    /// the insufficient-permissions tooltip.
    /// </summary>
    private void UpdateMoveToObservationOption()
    {
      var statusValid = lazyLoader.CurrentIssue.Status == "open" ||
                        lazyLoader.CurrentIssue.Status == "unblocked";
      var isAdmin = PermissionsManager.Instance.IsCoordinationIssuesAdmin;
      if (lazyLoader.CurrentIssue.Status == "closed" ||
          lazyLoader.CurrentIssue.Status == "moved_to_observation")
      {
        ShowMoveToObservation = false;
        return;
      }

      if (isAdmin && PermissionsManager.Instance.IsMoveToObservationPermitted && statusValid)
      {
        // Is Admin and Statatus Valid
        TooltipMoveToObservation = null;
        EnableMoveToObservation = true;
        ShowMoveToObservation = true;
      }
      else if (isAdmin && lazyLoader.CurrentIssue.Status == "blocked")
      {
        // Is Admin but Cannot move to observation because item is elevated
        TooltipMoveToObservation = Resources.IssueCannotMoveBecauseElevated;
        EnableMoveToObservation = false;
      }
      else if (isAdmin && !statusValid)
      {
        // Is Admin but Cannot move to observation because of status
        TooltipMoveToObservation = Resources.IssueCannotMoveBecauseOfStatus;
        EnableMoveToObservation = false;
      }
      else
      {
        // Is not admin
        TooltipMoveToObservation = Resources.ObservationsInsufficientPermissions;
        EnableMoveToObservation = false;
      }
    }

    /// <summary>
    /// Hidden when permissions are read-only or the issue is closed or moved. Otherwise it is shown
    /// and enabled only for an unlinked, non-elevated issue, a user who is admin, creator or
    /// assignee, and IsElevateToRFIPermitted. The tooltip reports the first failing reason in that
    /// order. For example, a creator without the permit on an unlinked "open" issue sees the
    /// permissions tooltip.
    /// </summary>
    private void UpdateElevateToRFIOption()
    {
      if (PermissionsManager.Instance.IsCoordinationIssuesReadOnly ||
          lazyLoader.CurrentIssue.Status == "closed" ||
          lazyLoader.CurrentIssue.Status == "moved_to_observation")
      {
        ShowElevateToRFI = false;
        return;
      }

      ShowElevateToRFI = true;

      var isLinked = lazyLoader.CurrentIssue.LinkedItems != null &&
                     lazyLoader.CurrentIssue.LinkedItems.Length > 0;

      var isElevated = lazyLoader.CurrentIssue.Status == "blocked" ||
                       lazyLoader.CurrentIssue.Status == "unblocked";

      var isCreatorAssigneeOrAdmin = PermissionsManager.Instance.IsCoordinationIssuesAdmin ||
                                 lazyLoader.CurrentIssue.CreatedBy.Id.Equals(_currentUser.Id) ||
                                 (lazyLoader.CurrentIssue.Assignee != null &&
                                  lazyLoader.CurrentIssue.Assignee.Id.Equals(_currentUser.Id));

      EnableElevateToRFI = !isLinked && !isElevated && isCreatorAssigneeOrAdmin &&
                           PermissionsManager.Instance.IsElevateToRFIPermitted;

      if (isElevated)
      {
        TooltipElevateToRFI = Resources.IssueAlreadyElevated;
      }
      else if (isLinked)
      {
        TooltipElevateToRFI = Resources.IssueCannotElevateBecauseLinked;
      }
      else if (!isCreatorAssigneeOrAdmin)
      {
        TooltipElevateToRFI = Resources.IssueCannotElevateBecauseCreatedByDifferentUser;
      }
      else if (!EnableElevateToRFI)
      {
        TooltipElevateToRFI = Resources.IssueCannotElevateBecausePermissions;
      }
      else
      {
        TooltipElevateToRFI = null;
      }
    }

    /// <summary>
    /// Shown whenever the permission allows, and enabled only when Status is "open" or "unblocked"
    /// and the cached assignee is the current user. For example, an "open" issue assigned to the
    /// current user is enabled with no tooltip.
    /// </summary>
    private void UpdateMarkAsCompleteOption()
    {
      if (!PermissionsManager.Instance.IsMarkIssueAsCompletePermitted)
      {
        ShowMarkAsComplete = false;
        return;
      }

      ShowMarkAsComplete = true;
      var rightStatus = Status.Equals("open") || Status.Equals("unblocked");
      var currentUserAssignee = lazyLoader.CurrentIssue.Assignee is object &&
                                lazyLoader.CurrentIssue.Assignee.Id.Equals(_currentUser.Id);

      EnableMarkAsComplete = rightStatus && currentUserAssignee;

      if (Status.Equals("blocked"))
      {
        TooltipMarkAsComplete = Resources.IssueCannotMarkCompleteBecauseLinked;
      }
      else if (Status.Equals("ready_for_review"))
      {
        TooltipMarkAsComplete = Resources.IssueCannotMarkCompleteBecauseReadyToReview;
      }
      else if (!currentUserAssignee)
      {
        TooltipMarkAsComplete = Resources.IssueCannotMarkCompleteBecauseNotAssignedToYou;
      }
      else
      {
        TooltipMarkAsComplete = null;
      }
    }

    /// <summary>
    /// Admins see Reopen for closed, moved or ready-for-review issues. There is no separate enable
    /// flag, so a shown item is always clickable.
    /// </summary>
    private void UpdateReopenOption()
    {
      ShowReopen = PermissionsManager.Instance.IsCoordinationIssuesAdmin &&
                   (lazyLoader.CurrentIssue.Status == "closed" ||
                    lazyLoader.CurrentIssue.Status == "moved_to_observation" ||
                    lazyLoader.CurrentIssue.Status == "ready_for_review");
    }

    /// <summary>
    /// The same status and assignee rule as Mark as Complete. The tooltip is cleared first and then
    /// set only for the blocked, ready-for-review or not-assignee cases.
    /// </summary>
    private void UpdateReassignOption()
    {
      if (!PermissionsManager.Instance.IsReassignCoordinationIssuePermitted)
      {
        ShowReassign = false;
        return;
      }

      ShowReassign = true;
      var rightStatus = Status.Equals("open") || Status.Equals("unblocked");
      var currentUserAssignee = lazyLoader.CurrentIssue.Assignee is object &&
                                lazyLoader.CurrentIssue.Assignee.Id.Equals(_currentUser.Id);

      EnableReassign = rightStatus && currentUserAssignee;
      TooltipReassign = null;

      if (Status.Equals("blocked"))
      {
        TooltipReassign = Resources.IssueCannotReassignBecauseLinked;
      }
      else if (Status.Equals("ready_for_review"))
      {
        TooltipReassign = Resources.IssueCannotReassignBecauseReadyToReview;
      }
      else if (!currentUserAssignee)
      {
        TooltipReassign = Resources.IssueCannotReassignBecauseNotAssignedToYou;
      }
    }

    #endregion

    #region IViewChange Implementation

    /// <summary>
    /// Something in the UI has changed.
    /// </summary>
    /// <param name="view">The new view being requested.</param>
    public void ViewChange(PluginView view)
    {
      // Stored before the switch so OnPostComment can tell whether the details view is showing.
      _currentView = view;
      switch (view)
      {
        case PluginView.Details:
          // SetupIssue below matches location, trade and assignee against whatever these lists
          // hold when it runs.
          lazyLoader.LazyLoadAssignees();
          lazyLoader.LazyLoadLocations();
          lazyLoader.LazyLoadTrades();
          OnGoToSnapshotClick();
          SetupIssue(lazyLoader.CurrentIssue);
          CommentBody = string.Empty;
          MentionableComment = new MentionableComment();
          break;
        // Reassign, EditComment and CreateCommentViewpoint leave the active tab unchanged; every
        // other view except Details resets it to General.
        case PluginView.Reassign:
          break;
        case PluginView.EditComment:
        case PluginView.CreateCommentViewpoint:
          break;
        default:
          ActiveTab = TabOptions.TabGeneral.ToString();

          break;
      }
    }

    #endregion

    #region IOnDeleteComment Implementation

    /// <summary>
    /// Only failures are handled here, by showing the delete-failed footer message; a success does
    /// nothing in this class.
    /// </summary>
    public void OnDeleteComment(long commentId, bool success)
    {
      if (!success)
      {
        PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityDelete);
      }
    }

    #endregion

    #region IOnPostComment Implementation

    public void OnPostComment(VeldalinComment comment, bool success)
    {
      // Results that arrive after the user has left the details view are ignored, including the
      // spinner reset.
      if (_currentView != PluginView.Details) return;

      ActivitiesChanged = false;
      ActivitiesChanged = true;
      ShowSpinner = false;

      if (success)
      {
        CommentBody = string.Empty;
      }
      else
      {
        PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityPost);
      }
    }

    #endregion

    #region IOnPatchComment Implementation

    /// <summary>
    /// Only failures are handled, by showing the update-failed footer message.
    /// </summary>
    public void OnPatchComment(VeldalinComment comment, bool success)
    {
      if (!success)
      {
        PubSub.Instance.Publish(Notification.MessageAdd, _failedActivityUpdate);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Called from the CommentBody setter, so the submit button follows the draft: enabled only
    /// when it contains non-whitespace text.
    /// </summary>
    private void ValidateCommentBody()
    {
      SubmitButtonEnabled = !string.IsNullOrWhiteSpace(CommentBody);
    }

    #endregion
  }
}

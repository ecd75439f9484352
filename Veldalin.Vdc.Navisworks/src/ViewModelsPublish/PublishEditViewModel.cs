/*
 * Drives the pane where a model is either published as a new version or has its published details
 * edited. ModelViewChange receives the model and sets up title, status and home viewpoint. Server
 * callbacks then fill the sheet plans and the viewpoint tree. Each later edit is compared against
 * the snapshots taken at load time, and ValidateFields recomputes the button states and change
 * flags. ModelViewChange must run before the other steps, because SetStatus, SetHomeViewpoint and
 * the edit-mode checks read the model it stores. Most callbacks act only while _currentView, set
 * by ViewChangePublishPane, is PublishVersionOrEdit.
 */
namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Windows.Threading;
    using Autodesk.Navisworks.Api;
    using Mediators;
    using Utilities;
    using Utilities.VeldalinApiObjects;
    using Utilities.Properties;
    using Vdc.Navisworks.Helpers;
    using Vdc.Navisworks.Models;
    using Vdc.Navisworks.ViewModels;
    using Utilities.Logging;

    /// <summary>
    /// Each implemented interface supplies one callback. Most of them return early unless the
    /// publish-or-edit pane is the current one, so results that arrive for another pane are
    /// dropped.
    /// </summary>
    public class PublishEditViewModel : BaseViewModel,
        IAddViewpoints,
        ISubscriber,
        IModelViewChange,
        IOnPostBimPlan,
        IOnGetBimModelRevisionPlans,
        IOnGetBimModelRevisionViewpoints,
        IOnGetEvents,
        IOnPostBimViewpoint,
        IViewChangePublishPane
    {
        /// <summary>
        /// Example: with 203 exported viewpoints, ValidateFields shows the error with 200 and 3 and
        /// disables publishing. At exactly 200 only the add button is disabled.
        /// </summary>
        private const int MaxViewpointCount = 200;

        /// <summary>
        /// Set only by ModelViewChange when it receives a ModelViewNavigationParameter; later
        /// methods dereference it without a null check.
        /// </summary>
        private BimModel _currentBimModel;
        /// <summary>
        /// Server viewpoints of the loaded revision whose saved viewpoint could not be found in the
        /// document. They are listed with a placeholder and sent as viewpoints to associate, or
        /// passed on as deleted viewpoints when publishing.
        /// </summary>
        private readonly List<BimViewpoint> _deletedPublishedViewpoints = new List<BimViewpoint>();
        /// <summary>
        /// Entries moved here from _deletedPublishedViewpoints by UpdateDeletedViewpoints when the
        /// user removes their placeholder. They are sent as viewpoints to disassociate.
        /// </summary>
        private readonly List<BimViewpoint> _userDeletedPublishedViewpoints = new List<BimViewpoint>();
        /// <summary>
        /// Baseline of exported leaves as loaded from the server. Edits are diffed against it by
        /// Guid.
        /// </summary>
        private readonly List<ViewpointItemModel> _publishedViewpoints = new List<ViewpointItemModel>();
        /// <summary>
        /// Not readonly because UpdateViewpointsToExport replaces it with a new list: the
        /// non-group, non-deleted items of Viewpoints.
        /// </summary>
        private List<ViewpointItemModel> _viewpointsToExport = new List<ViewpointItemModel>();
        /// <summary>
        /// Separate copies of every saved item, groups included, whose checked state marks what is
        /// selected. Selections from the add-viewpoint pane are mapped onto it by Guid, and
        /// Viewpoints is rebuilt from it in tree order.
        /// </summary>
        private readonly Collection<ViewpointItemModel> _publishedViewpointsWithFolders = new Collection<ViewpointItemModel>();
        /// <summary>
        /// Baseline of plans after load, used to diff added and removed sheets by Id.
        /// </summary>
        private readonly List<BimPlanItemViewModel> _publishedPlans = new List<BimPlanItemViewModel>();
        /// <summary>
        /// Non-null marks a home viewpoint to publish or update. It starts as a copy of the
        /// revision's first viewpoint, is replaced by a new one on Save, and then by the server's
        /// response.
        /// </summary>
        private BimViewpoint _homeViewpoint;
        private PublishPaneView _currentView;
        /// <summary>
        /// Pane returned to on cancel, on a missing navigation parameter, or when the model is
        /// deleted.
        /// </summary>
        private PublishPaneView _navigatedFromView;
        /// <summary>
        /// Set only after a snapshot upload succeeds; cleared by ResetHomeViewpoint.
        /// </summary>
        private bool _isHomeViewpointChanged;
        /// <summary>
        /// Recomputed on every edit-mode validation.
        /// </summary>
        private bool _isSheetDataChanged;
        /// <summary>
        /// Once set it stays true until ResetUi, because ValidateFields only ever sets it.
        /// </summary>
        private bool _isViewpointsDataChanged;
        /// <summary>
        /// Recomputed on every edit-mode validation.
        /// </summary>
        private bool _isStatusChanged;
        /// <summary>
        /// A new timer is created each time the pane becomes current, with an interval based on the
        /// open file's size.
        /// </summary>
        private DispatcherTimer _debounceTimer;

        private readonly FooterItemViewModel _drawingSheetError;
        private readonly FooterItemViewModel _homeViewpointError;
        /// <summary>
        /// Has no button; ValidateFields writes its message with the current counts before showing
        /// it.
        /// </summary>
        private readonly FooterItemViewModel _maxViewpointsError;

        private bool _addViewpointsButtonEnabled;
        private bool _homeViewpointButtonEnabled;
        private string _homeViewpointButtonText;
        private string _homeViewpointSnapshotPath;
        private bool _isLocalPublish;
        private bool _isPublishVersionView;
        private bool _showLoadingViewpoints;
        private string _publishButtonText;
        private bool _publishOrEditButtonEnabled;
        private bool _showInstructions;
        private bool _showLoading;
        private bool _showHomeViewpoint;
        private bool _showSectionBoxWarning;
        private bool _showSpinner;
        private Status _status;
        private string _title;

        #region Properties

        public List<Status> Statuses => PublishStatus.Statuses;

        public RelayCommand AddSheetsClick { get; }
        public RelayCommand AddViewsClick { get; }
        public RelayCommand CancelClick { get; }
        public RelayCommand DeleteViewpointClick { get; }
        public RelayCommand HomeViewpointClick { get; }
        public RelayCommand PublishOrEditModelClick { get; }
        public RelayCommand RemoveClick { get; }
        public RelayCommand SectionBoxWarningLearnMoreClick { get; }

        public bool AddViewpointsButtonEnabled
        {
            get => _addViewpointsButtonEnabled;
            set => SetField(ref _addViewpointsButtonEnabled, value);
        }

        public string AddViewpointsToolTip =>
            string.Format(Resources.ModelsMaxViewsLimit, MaxViewpointCount);

        public bool HomeViewpointButtonEnabled
        {
            get => _homeViewpointButtonEnabled;
            set => SetField(ref _homeViewpointButtonEnabled, value);
        }

        public string HomeViewpointButtonText
        {
            get => _homeViewpointButtonText;
            set => SetField(ref _homeViewpointButtonText, value);
        }

        /// <summary>
        /// The setter re-validates because publishing requires a non-null snapshot path.
        /// </summary>
        public string HomeViewpointSnapshotPath
        {
            get => _homeViewpointSnapshotPath;
            set
            {
                if (_homeViewpointSnapshotPath == value) return;

                SetField(ref _homeViewpointSnapshotPath, value);
                ValidateFields();
            }
        }

        public bool IsLocalPublish
        {
            get => _isLocalPublish;
            set => SetField(ref _isLocalPublish, value);
        }

        public bool IsPublishVersionView
        {
            get => _isPublishVersionView;
            set => SetField(ref _isPublishVersionView, value);
        }

        public bool ShowLoadingViewpoints
        {
            get => _showLoadingViewpoints;
            set => SetField(ref _showLoadingViewpoints, value);
        }

        public string PublishButtonText
        {
            get => _publishButtonText;
            set => SetField(ref _publishButtonText, value);
        }

        public bool PublishOrEditButtonEnabled
        {
            get => _publishOrEditButtonEnabled;
            set => SetField(ref _publishOrEditButtonEnabled, value);
        }

        public bool ShowInstructions
        {
            get => _showInstructions;
            set => SetField(ref _showInstructions, value);
        }

        public bool ShowLoading
        {
            get => _showLoading;
            set => SetField(ref _showLoading, value);
        }
        
        public bool ShowHomeViewpoint
        {
            get => _showHomeViewpoint;
            set => SetField(ref _showHomeViewpoint, value);
        }

        public bool ShowSectionBoxWarning
        {
            get => _showSectionBoxWarning;
            set => SetField(ref _showSectionBoxWarning, value);
        }

        /// <summary>
        /// Re-validates because the spinner is toggled at the end of snapshot and upload steps,
        /// when the home viewpoint state has just changed.
        /// </summary>
        public bool ShowSpinner
        {
            get => _showSpinner;
            set
            {
                if (_showSpinner == value) return;

                SetField(ref _showSpinner, value);
                ValidateFields();
            }
        }

        public Status Status
        {
            get => _status;
            set
            {
                // The cast to object makes this a reference comparison that bypasses any operator
                // overload, so only the identical instance is skipped.
                if ((object) _status == value) return;

                SetField(ref _status, value);
                ValidateFields();
            }
        }

        public string Title
        {
            get => _title;
            set => SetField(ref _title, value);
        }

        public ObservableCollection<BimPlanItemViewModel> Plans { get; } = new ObservableCollection<BimPlanItemViewModel>();

        /// <summary>
        /// The list on screen. Items here are the same objects built while loading, not the copies
        /// held in _publishedViewpointsWithFolders.
        /// </summary>
        public ObservableCollection<ViewpointItemModel> Viewpoints { get; set; } = new ObservableCollection<ViewpointItemModel>();

        #endregion

        #region Constructor

        public PublishEditViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            // DeleteViewpointClick expects a ViewpointItemModel and RemoveClick a boxed long plan
            // id; a parameter of another type throws InvalidCastException.
            AddSheetsClick = new RelayCommand(_ => OnAddSheetsClick());
            AddViewsClick = new RelayCommand(_ => OnAddViewsClick());
            CancelClick = new RelayCommand(_ => OnCancelClick());
            DeleteViewpointClick = new RelayCommand(param => OnDeleteViewpointClick((ViewpointItemModel) param));
            HomeViewpointClick = new RelayCommand(_ => OnHomeViewpointClick());
            PublishOrEditModelClick = new RelayCommand(_ => OnPublishOrEditModelClick());
            RemoveClick = new RelayCommand(param => OnRemoveClick((long) param));
            SectionBoxWarningLearnMoreClick = new RelayCommand(_ => OnSectionBoxWarningLearnMoreClick());

            // The footer items are created once and reused, so publish and remove notifications
            // can refer to the same instance.
            _drawingSheetError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.Error,
                ButtonText = Resources.Dismiss,
                Action = OnDismissDrawingSheetError
            };

            _homeViewpointError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.HomeViewpointCaptureError,
                ButtonText = Resources.Dismiss,
                Action = OnDismissHomeViewpointError
            };

            _maxViewpointsError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = string.Empty
            };

            ShowHomeViewpoint = false;
            ShowInstructions = false;
            ShowSectionBoxWarning = false;
            HomeViewpointButtonEnabled = true;
            HomeViewpointButtonText = Resources.Edit;

            // Every change of the current camera re-evaluates the section box warning, whichever
            // pane is shown.
            Application.ActiveDocument.CurrentViewpoint.Changed += (sender, e) => UpdateSectionBoxWarning();
        }

        /// <summary>
        /// Opens the help page through the shell's default handler.
        /// </summary>
        private void OnSectionBoxWarningLearnMoreClick()
        {
            Process.Start("https://support.example/products/online/user-guide/project-level/models/tutorials/add-a-section-box-to-a-model");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Receives the selection from the add-viewpoint pane. First it checks the ancestors of
        /// every checked leaf. Then it copies each checked state onto the matching tree item by
        /// Guid, and rebuilds Viewpoints from the tree. Items that arrive unchecked leave their
        /// tree item's state as it was.
        /// </summary>
        public void AddViewpoints(ViewpointItemModel[] viewpoints)
        {
            // Null input or another current pane leaves everything unchanged.
            if (_currentView != PublishPaneView.PublishVersionOrEdit || viewpoints == null)
            {
                return;
            }

            // Example: a checked leaf inside folder B inside folder A gets B, then A, checked and
            // made visible, so the folders appear above it.
            foreach (var item in viewpoints.Where(vp => vp.IsChecked && !vp.IsGroup))
            {
                UpdateParentHierarchy(viewpoints, item);
            }

            foreach (var viewpoint in viewpoints)
            {
                if (!viewpoint.IsChecked) continue;
                
                var savedViewpoint = _publishedViewpointsWithFolders
                    .FirstOrDefault(vp => vp.Guid == viewpoint.Guid);

                if (savedViewpoint == null) continue;

                SetViewpointState(savedViewpoint, true);
            }

            // Rebuilding from the tree keeps tree order, so each group is listed before its
            // children, which DeleteGroup relies on.
            Viewpoints.Clear();

            foreach (var item in _publishedViewpointsWithFolders)
            {
                if (!item.IsChecked) continue;

                Viewpoints.Add(item);
            }

            // false keeps the loaded baseline and re-validates, so the new selection counts as an
            // edit.
            UpdateViewpointsToExport(false);
        }

        /// <summary>
        /// Handles navigation into this pane only. Without a ModelViewNavigationParameter it goes
        /// straight back to the previous pane. Otherwise it resets loading state, title, status and
        /// home viewpoint for the model.
        /// </summary>
        public void ModelViewChange(ModelViewChangeEventData modelViewChangeEventData)
        {
            if (modelViewChangeEventData.NavigatingTo != PublishPaneView.PublishVersionOrEdit)
            {
                return;
            }

            _navigatedFromView = modelViewChangeEventData.NavigatingFrom;

            if (modelViewChangeEventData.Parameter is ModelViewNavigationParameter navigationParameter)
            {
                IsPublishVersionView = navigationParameter.IsPublishVersionView;
                _currentBimModel = navigationParameter.BimModel;
            }
            else
            {
                PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView, null, null);
                return;
            }

            IsLocalPublish = false;
            ShowLoadingViewpoints = true;
            ShowLoading = true;
            // The title and button text depend on the mode: publish a new version or update the
            // existing one.
            Title = IsPublishVersionView
                ? $"{Resources.PublishVersion} of \"{_currentBimModel.Title}\""
                : $"{Resources.EditInfo} for \"{_currentBimModel.Title}\"";
            PublishButtonText = (IsPublishVersionView ? Resources.Publish : Resources.Update);
            SetStatus();
            // Clearing first means a home viewpoint from an earlier model never survives;
            // SetHomeViewpoint then loads the revision's first viewpoint, if it has one.
            ResetHomeViewpoint();
            SetHomeViewpoint();
            UpdateSectionBoxWarning();
        }

        /// <summary>
        /// Replaces Plans with the revision's sheets and records them as the baseline. On failure
        /// Plans is left empty, the baseline keeps its earlier contents and nothing is
        /// re-validated.
        /// </summary>
        public void OnGetBimModelRevisionPlans(BimModelRevisionPlan[] revisionPlans, bool success)
        {
            if (_currentView != PublishPaneView.PublishVersionOrEdit)
            {
                return;
            }

            Plans.Clear();
            ShowLoading = false;

            if (success)
            {
                foreach (var plan in revisionPlans)
                {
                    Plans.Add(new BimPlanItemViewModel
                    {
                        Id = plan.BimPlan.Id,
                        BimModelRevisionPlan = plan,
                        SnapshotPath = plan.BimPlan.Image.Url,
                        Title = string.IsNullOrEmpty(plan.BimPlan.Title) ? "No title" : plan.BimPlan.Title
                    });
                }
                
                _publishedPlans.Clear();
                _publishedPlans.AddRange(Plans);

                ValidateFields();
            }
        }

        /// <summary>
        /// Rebuilds all viewpoint lists from the revision's server viewpoints. Each one is matched
        /// to a saved viewpoint in the document; if none matches, a checked placeholder is added
        /// and the server viewpoint is recorded as deleted. Matched items and their folders are
        /// checked, the checked items form Viewpoints, and copies of all items form the tree.
        /// </summary>
        public void OnGetBimModelRevisionViewpoints(BimModelRevisionViewpoint[] bimModelRevisionViewpoints, bool success)
        {
            if (_currentView != PublishPaneView.PublishVersionOrEdit)
            {
                return;
            }

            // Every list is cleared first, so a repeated load never merges with the previous one.
            Viewpoints.Clear();
            _deletedPublishedViewpoints.Clear();
            _userDeletedPublishedViewpoints.Clear();
            _viewpointsToExport.Clear();
            _publishedViewpoints.Clear();
            _publishedViewpointsWithFolders.Clear();

            if (success)
            {
                // A fresh list from the document; placeholders added below go into this list only.
                var savedViewpoints = SavedViewpoints.GetSavedViewpoints(true);

                foreach (var bimModelRevisionViewpoint in bimModelRevisionViewpoints)
                {
                    var bimFolder = lazyLoader.BimViewFolders.FirstOrDefault(vf =>
                        vf.Id == bimModelRevisionViewpoint.BimViewpoint.ViewFolderId);

                    // A missing folder id, or an id with no known folder, is treated as the root
                    // folder.
                    if (bimFolder == null || !bimModelRevisionViewpoint.BimViewpoint.ViewFolderId.HasValue)
                    {
                        // Viewpoint got published in root folder.
                        var existingViewpoint = savedViewpoints.FirstOrDefault(vp =>
                            vp.Title == bimModelRevisionViewpoint.BimViewpoint.Name &&
                            vp.Tier == 0 &&
                            vp.ParentGuid == Guid.Empty &&
                            !vp.IsGroup);

                        // Root matches need the same title, tier 0, no parent and not a group;
                        // with duplicate titles the first one wins.
                        if (existingViewpoint != null)
                        {
                            existingViewpoint.IsChecked = true;
                            existingViewpoint.Id = bimModelRevisionViewpoint.BimViewpoint.Id;
                        }
                        else
                        {
                            // Viewpoint has been deleted.
                            var viewpointItemModel = new ViewpointItemModel(
                                bimModelRevisionViewpoint.BimViewpoint.Id,
                                bimModelRevisionViewpoint.BimViewpoint.Name,
                                false,
                                0,
                                Guid.Empty)
                            {
                                IsChecked = true
                            };

                            savedViewpoints.Add(viewpointItemModel);

                            _deletedPublishedViewpoints.Add(bimModelRevisionViewpoint.BimViewpoint);
                        }
                    }
                    else
                    {
                        // Get the entire folder hierarchy the viewpoint resides in.
                        var viewFolders = new List<BimViewFolder> { bimFolder };
                        // viewFolders now runs from the innermost folder to the outermost.
                        GetBimViewFolderHierarchy(bimFolder, viewFolders);

                        // Example: viewpoint "Lobby" in folder "Floor 1" inside "Building" gives
                        // "Lobby,Floor 1,Building", with folder names trimmed.
                        var savedItemsHierarchy =
                            SavedViewpoints.GetSavedItemsHierarchy(bimModelRevisionViewpoint.BimViewpoint.Name + "," + string.Join(",", viewFolders.Select(vf => vf.Name.Trim()).ToArray()));

                        var viewpointItemModel = savedItemsHierarchy.Find(vp => !vp.IsGroup && vp.Title == bimModelRevisionViewpoint.BimViewpoint.Name);

                        if (viewpointItemModel != null)
                        {
                            // Viewpoint still exists so update its ID. 
                            viewpointItemModel.Id = bimModelRevisionViewpoint.BimViewpoint.Id;
                        }
                        else
                        {
                            // Viewpoint has been deleted.
                            AddDeletedViewpoints(savedViewpoints, viewFolders, bimModelRevisionViewpoint);

                            // AddDeletedViewpoints reverses viewFolders in place; the list is not
                            // used after this branch.
                            _deletedPublishedViewpoints.Add(bimModelRevisionViewpoint.BimViewpoint);
                        }

                        // Each item of the hierarchy, folders included, is checked in
                        // savedViewpoints by Guid; items not found there are skipped by
                        // SetViewpointState.
                        foreach (var viewItemModel in savedItemsHierarchy)
                        {
                            var savedViewpoint = savedViewpoints.FirstOrDefault(item => item.Guid == viewItemModel.Guid);

                            SetViewpointState(savedViewpoint, true);
                        }
                    }
                }

                // Viewpoints gets the same objects as savedViewpoints.
                foreach (var sp in savedViewpoints.Where(vp => vp.IsChecked))
                {
                    Viewpoints.Add(sp);
                }
                
                foreach (var viewpoint in savedViewpoints)
                {
                    // The tree gets new objects built from each item, so later changes to one
                    // list's objects do not change the other's.
                    _publishedViewpointsWithFolders.Add(new ViewpointItemModel(viewpoint));
                }

                // true records the loaded export list as the baseline without validating, so
                // nothing counts as changed yet.
                UpdateViewpointsToExport(true);
            }

            // Hidden whether or not loading succeeded.
            ShowLoadingViewpoints = false;
        }

        /// <summary>
        /// Acts only on delete events whose resource id equals the current revision's id. It
        /// reloads the model list, leaves this pane if it is shown, announces the model change by
        /// title, and discards all edits. The success flag is not read.
        /// </summary>
        public void OnGetEvents(VeldalinEvent[] events, bool success)
        {
            foreach (var evnt in events)
            {
                if (string.IsNullOrWhiteSpace(evnt.ResourceName) ||
                    evnt.ResourceName != "bim-model:delete:v1.0" ||
                    evnt.ResourceId != _currentBimModel?.CurrentRevision?.Id)
                    continue;

                lazyLoader.ClearBimModels();
                lazyLoader.LazyLoadBimModels();

                if (_currentView == PublishPaneView.PublishVersionOrEdit)
                {
                    PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView, null, null);
                }

                PubSub.Instance.Publish(Notification.ModelChanged, _currentBimModel.Title, null, null);
                
                ResetUi();
            }
        }

        /// <summary>
        /// On success, adds the new sheet once for each loaded level whose Id matches the plan's
        /// BimLevelId; with no match it is not added. It is not added to _publishedPlans, so edit
        /// mode sees it as an added sheet.
        /// </summary>
        public void OnPostBimPlan(BimPlan bimPlan, bool success)
        {
            if (_currentView != PublishPaneView.PublishVersionOrEdit)
            {
                return;
            }

            if (success == false)
            {
                PubSub.Instance.Publish(Notification.MessageAddPublish, _drawingSheetError, null, null);
                return;
            }

            foreach (var bimLevel in lazyLoader.BimLevels)
            {
                if (bimLevel.Id != bimPlan.BimLevelId)
                {
                    continue;
                }

                // Unlike loaded plans, this item carries no BimModelRevisionPlan.
                Plans.Add(new BimPlanItemViewModel { Id = bimPlan.Id, SnapshotPath = bimPlan.Image.Url, Title = string.IsNullOrEmpty(bimPlan.Title) ? Resources.NoTitle : bimPlan.Title });
            }

            ValidateFields();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the response is ignored when no home viewpoint
        /// is pending, or when the pane is none of the three listed. On success the server's
        /// viewpoint, with its Id, replaces the pending one and its snapshot URL is shown. In every
        /// case the button returns to Edit and is re-enabled.
        /// </summary>
        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            if (_homeViewpoint == null ||
                _currentView != PublishPaneView.PublishVersionOrEdit &&
                _currentView != PublishPaneView.Models &&
                _currentView != PublishPaneView.AddViewpoint)
            {
                return;
            }

            if (success)
            {
                _homeViewpoint = bimViewpoint;
                HomeViewpointSnapshotPath = bimViewpoint.Snapshot.Url;
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAddPublish, _homeViewpointError, null, null);
            }

            HomeViewpointButtonText = Resources.Edit;
            HomeViewpointButtonEnabled = true;
            // ShowSpinner's setter re-validates, which enables publishing now that the button
            // reads Edit again.
            ShowSpinner = false;
        }

        /// <summary>
        /// Records the current pane. On entering this pane it creates a timer and hooks its Tick,
        /// and removes the saved-viewpoint handler before adding it so at most one subscription
        /// exists. On leaving it stops the timer and hides the capture UI. Snapshot events are
        /// unhooked either way.
        /// </summary>
        public void ViewChangePublishPane(PublishPaneView paneView)
        {
            _currentView = paneView;

            if (_currentView == PublishPaneView.PublishVersionOrEdit)
            {
                SetDebounceTimer();
                // SetDebounceTimer has just created a new timer, so Tick gets exactly one handler
                // per timer.
                _debounceTimer.Tick += DebounceComplete;
                Application.ActiveDocument.SavedViewpoints.Changed -= SavedViewpointChanged;
                Application.ActiveDocument.SavedViewpoints.Changed += SavedViewpointChanged;
            }
            else
            {
                Application.ActiveDocument.SavedViewpoints.Changed -= SavedViewpointChanged;
                _debounceTimer?.Stop();
                ShowSpinner = false;
                ShowInstructions = false;
                
                // A capture in progress, where the button shows Save and is still enabled, is
                // abandoned: the button reverts to Edit and the preview is hidden.
                if (HomeViewpointButtonText == Resources.Save && HomeViewpointButtonEnabled)
                {
                    HomeViewpointButtonText = Resources.Edit;
                    ShowHomeViewpoint = false;
                }
            }

            HandleSnapshotEvents(false);
        }

        /// <summary>
        /// Camera changes and ended transactions both restart the debounce that retakes the preview
        /// snapshot. Callers pass true to start live preview and false to stop it.
        /// </summary>
        public void HandleSnapshotEvents(bool handle)
        {
            if (handle)
            {
                Application.ActiveDocument.CurrentViewpoint.Changed += OnViewpointChanged;
                Application.ActiveDocument.TransactionEnded += OnViewpointChanged;
            }
            else
            {
                Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
                Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;
            }
        }

        /// <summary>
        /// Builds placeholders for a server viewpoint in a folder chain that no longer exists in
        /// the document. It reverses folderHierarchy in place so the outermost folder comes first,
        /// and each folder's index becomes its tier. An existing group with the same trimmed title
        /// and tier is reused, otherwise a checked group is created. The leaf goes one tier deeper,
        /// directly after the innermost group.
        /// </summary>
        private void AddDeletedViewpoints(List<ViewpointItemModel> savedViewpoints, List<BimViewFolder> folderHierarchy, BimModelRevisionViewpoint bimModelRevisionViewpoint)
        {
            folderHierarchy.Reverse();

            var parentGuid = Guid.Empty;
            ViewpointItemModel lastViewpointGroup = null;

            foreach (var bimFolder in folderHierarchy)
            {
                var tier = folderHierarchy.IndexOf(bimFolder);

                // A group matches by trimmed title and tier only; its parent is not compared.
                var viewpointGroup = savedViewpoints.FirstOrDefault(vp => 
                        vp.IsGroup &&
                        vp.Title.Trim() == bimFolder.Name &&
                        vp.Tier == tier);

                if (viewpointGroup == null)
                {
                    // New groups take the server viewpoint's Id, because a folder has no id of its
                    // own here.
                    var viewpointItemModel = new ViewpointItemModel(
                        bimModelRevisionViewpoint.BimViewpoint.Id,
                        bimFolder.Name,
                        true,
                        tier,
                        parentGuid);

                    SetViewpointState(viewpointItemModel, true);

                    savedViewpoints.Add(viewpointItemModel);

                    parentGuid = viewpointItemModel.Guid;
                    lastViewpointGroup = viewpointItemModel;
                }
                else
                {
                    lastViewpointGroup = viewpointGroup;

                    SetViewpointState(viewpointGroup, true);

                    parentGuid = viewpointGroup.Guid;
                }
            }

            // Example: folders reversed to ["Building", "Floor 1"] give tiers 0 and 1, so the leaf
            // gets tier 2 and Floor 1's Guid as its parent.
            var viewpointModel = new ViewpointItemModel(
                bimModelRevisionViewpoint.BimViewpoint.Id,
                bimModelRevisionViewpoint.BimViewpoint.Name,
                false,
                folderHierarchy.Count,
                parentGuid);

            SetViewpointState(viewpointModel, true);

            if (lastViewpointGroup != null)
            {
                var index = savedViewpoints.IndexOf(lastViewpointGroup);

                // Inserting right after the innermost group places the leaf under its folder,
                // ahead of that folder's other children.
                savedViewpoints.Insert(index + 1, viewpointModel);
            }
            else
            {
                savedViewpoints.Add(viewpointModel);
            }
        }

        /// <summary>
        /// Builds the edit request with only the parts whose change flag is set. A status change
        /// sends a revision that carries just its Id and new Suitability. Sheets and viewpoints are
        /// diffed both ways against the load-time baselines. Example: baseline {A, B} and export
        /// {B, C} give A deleted and C added.
        /// </summary>
        private EditViewNavigationParameter CreateEditViewNavigationParameter()
        {
            var editViewParameter = new EditViewNavigationParameter
            {
                CurrentBimModel = _currentBimModel,
                CurrentBimModelRevision = _currentBimModel.CurrentRevision
            };

            if (_isStatusChanged)
            {
                editViewParameter.IsStatusChanged = true;

                editViewParameter.UpdatedBimModelRevision = new BimModelRevision
                {
                    Id = _currentBimModel.CurrentRevision.Id,
                    Suitability = Status.InternalName
                };
            }

            if (_isHomeViewpointChanged)
            {
                editViewParameter.IsHomeViewpointChanged = true;
                editViewParameter.HomeViewpoint = _homeViewpoint;
            }

            if (_isSheetDataChanged)
            {
                editViewParameter.IsSheetDataChanged = true;

                foreach (var plan in _publishedPlans)
                {
                    var planToFind = Plans.FirstOrDefault(p => p.Id == plan.Id);

                    if (planToFind == null)
                    {
                        editViewParameter.BimPlansDeleted.Add(plan);
                    }
                }

                foreach (var plan in Plans)
                {
                    var planToFind = _publishedPlans.FirstOrDefault(p => p.Id == plan.Id);

                    if (planToFind == null)
                    {
                        editViewParameter.BimPlansAdded.Add(plan);
                    }
                }
            }

            if (_isViewpointsDataChanged)
            {
                editViewParameter.IsViewpointsDataChanged = true;
                // The full current list is sent as well as the diffs.
                editViewParameter.Viewpoints.AddRange(Viewpoints);

                foreach (var viewpoint in _publishedViewpoints)
                {
                    var viewpointToFind = _viewpointsToExport.FirstOrDefault(vp => vp.Guid == viewpoint.Guid);

                    if (viewpointToFind == null)
                    {
                        editViewParameter.ViewpointsDeleted.Add(viewpoint);
                    }
                }

                foreach (var viewpoint in _viewpointsToExport)
                {
                    var viewpointToFind = _publishedViewpoints.FirstOrDefault(vp => vp.Guid == viewpoint.Guid);

                    if (viewpointToFind == null)
                    {
                        editViewParameter.ViewpointsAdded.Add(viewpoint);
                    }
                }

                if (_userDeletedPublishedViewpoints.Count > 0)
                {
                    editViewParameter.DeletedViewpointsToDisassociate.AddRange(_userDeletedPublishedViewpoints);
                }

                if (_deletedPublishedViewpoints.Count > 0)
                {
                    editViewParameter.DeletedViewpointsToAssociate.AddRange(_deletedPublishedViewpoints);
                }
            }

            return editViewParameter;
        }

        /// <summary>
        /// Copies each source collection into the parameter's own lists, so later clearing of this
        /// view model's lists does not empty the request.
        /// </summary>
        private UpdateViewNavigationParameter CreateUpdateViewNavigationParameter(BimModel bimModel,
            BimViewpoint homeViewpoint, bool isLocalPublish, Collection<BimPlanItemViewModel> plans,
            Status status, List<BimViewpoint> deletedBimViewpoints, Collection<ViewpointItemModel> viewpoints)
        {
            var updateParameter = new UpdateViewNavigationParameter
            {
                BimModel = bimModel,
                HomeViewpoint = homeViewpoint,
                IsLocalPublish = isLocalPublish,
                Status = status
            };

            updateParameter.Plans.AddRange(plans);
            updateParameter.Viewpoints.AddRange(viewpoints);
            updateParameter.DeletedBimViewpoints.AddRange(deletedBimViewpoints);

            return updateParameter;
        }

        /// <summary>
        /// Runs once the camera has been quiet for one interval. It retakes the snapshot into the
        /// same path and stops the timer, which would otherwise tick again every interval.
        /// </summary>
        private void DebounceComplete(object sender, EventArgs e)
        {
            TakeSnapshot();
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        /// <summary>
        /// Collects the group and all its descendants in one forward pass over Viewpoints. Because
        /// the set of parent Guids grows as nested groups are met, this works only if every group
        /// comes before its children, which tree-order rebuilding keeps. Each removed item is
        /// passed to UpdateDeletedViewpoints.
        /// </summary>
        private void DeleteGroup(ViewpointItemModel viewpoint)
        {
            var savedViewpointsToDelete = new List<ViewpointItemModel>();

            savedViewpointsToDelete.Add(viewpoint);

            var guids = new List<Guid> { viewpoint.Guid };

            foreach (var savedViewpoint in Viewpoints)
            {
                if (!guids.Contains(savedViewpoint.ParentGuid)) continue;
                
                if (savedViewpoint.IsGroup)
                {
                    guids.Add(savedViewpoint.Guid);
                }

                savedViewpointsToDelete.Add(savedViewpoint);
            }

            foreach (var viewpointModelToDelete in savedViewpointsToDelete)
            {
                Viewpoints.Remove(viewpointModelToDelete);

                UpdateDeletedViewpoints(viewpointModelToDelete);
            }
        }

        /// <summary>
        /// Walks up from a parent, removing groups from Viewpoints that have no children left. It
        /// stops at the first ancestor that still has a child, or whose Guid is not in the list.
        /// </summary>
        private void DeleteParentIfNoPeers(Guid parentGuid)
        {
            if (Viewpoints.Count(vp => vp.ParentGuid == parentGuid) != 0)
            {
                return;
            }

            var parent = Viewpoints.FirstOrDefault(vp => vp.Guid == parentGuid);

            if (parent == null)
            {
                return;
            }

            // The grandparent is read before the removal so the walk can continue upward.
            var temp = parent.ParentGuid;

            Viewpoints.Remove(parent);

            DeleteParentIfNoPeers(temp);
        }

        /// <summary>
        /// Same forward pass as DeleteGroup, but over the tree: the group and its descendants are
        /// unchecked, collapsed and hidden rather than removed, so a later add-viewpoint round
        /// starts without them.
        /// </summary>
        private void DeselectGroup(ViewpointItemModel viewpoint)
        {
            var savedViewpointsToSetState = new List<ViewpointItemModel>();

            var savedViewpointToSetState = _publishedViewpointsWithFolders
                .FirstOrDefault(vp => vp.Guid == viewpoint.Guid);

            if (savedViewpointToSetState != null)
            {
                savedViewpointsToSetState.Add(savedViewpointToSetState);
            }

            var guids = new List<Guid> { viewpoint.Guid };

            foreach (var savedViewpoint in _publishedViewpointsWithFolders)
            {
                if (!guids.Contains(savedViewpoint.ParentGuid)) continue;
                
                if (savedViewpoint.IsGroup)
                {
                    guids.Add(savedViewpoint.Guid);
                }

                savedViewpointsToSetState.Add(savedViewpoint);
            }

            foreach (var viewpointModelToSetState in savedViewpointsToSetState)
            {
                SetViewpointState(viewpointModelToSetState, false);
            }
        }

        /// <summary>
        /// Like DeleteParentIfNoPeers, but on the tree, and it counts only checked children,
        /// because tree items are never removed.
        /// </summary>
        private void DeselectParentIfNoPeers(Guid parentGuid)
        {
            if (_publishedViewpointsWithFolders
                .Count(vp => vp.ParentGuid == parentGuid && vp.IsChecked) != 0)
            {
                return;
            }

            var parent = _publishedViewpointsWithFolders.FirstOrDefault(vp => vp.Guid == parentGuid);

            if (parent == null)
            {
                return;
            }

            var temp = parent.ParentGuid;

            SetViewpointState(parent, false);

            DeselectParentIfNoPeers(temp);
        }

        /// <summary>
        /// Appends parent folders from innermost to outermost. Example: Floor 1 (ParentId 5) under
        /// Building (Id 5, ParentId 0) appends Building and stops. It also stops when a parent id
        /// is not among the loaded folders.
        /// </summary>
        private void GetBimViewFolderHierarchy(
            BimViewFolder viewFolder,
            List<BimViewFolder> viewFolders)
        {
            var viewFolderParent = lazyLoader.BimViewFolders.FirstOrDefault(vf => vf.Id == viewFolder.ParentId);

            if (viewFolderParent == null) return;

            viewFolders.Add(viewFolderParent);

            if (viewFolderParent.ParentId != 0)
            {
                GetBimViewFolderHierarchy(viewFolderParent, viewFolders);
            }
        }

        private void OnAddSheetsClick()
        {
            // The pane switch is published before the navigation data, matching the order used by
            // the other navigation actions here.
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.AddSheet, null, null);

            PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.AddSheet,
                NavigatingFrom = PublishPaneView.PublishVersionOrEdit
            }, null, null);
        }

        private void OnAddViewsClick()
        {
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.AddViewpoint, null, null);

            PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.AddViewpoint,
                NavigatingFrom = PublishPaneView.PublishVersionOrEdit,
                Parameter = _viewpointsToExport
            }, null, null);
        }

        /// <summary>
        /// Clears all edits, removes any limit warning, then returns to the pane this one was
        /// opened from.
        /// </summary>
        private void OnCancelClick()
        {
            ResetUi();

            PubSub.Instance.Publish(Notification.MessageRemovePublish, _maxViewpointsError, null, null);

            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView, null, null);
        }

        /// <summary>
        /// parentGuid is read before removal so empty ancestors can be pruned afterwards in both
        /// Viewpoints and the tree. A group is removed with its descendants; a leaf is removed,
        /// unchecked in the tree and flags viewpoint data as changed. UpdateViewpointsToExport then
        /// rebuilds the export list and re-validates.
        /// </summary>
        private void OnDeleteViewpointClick(ViewpointItemModel viewpoint)
        {
            var parentGuid = viewpoint.ParentGuid;

            if (viewpoint.IsGroup)
            {
                DeleteGroup(viewpoint);

                DeselectGroup(viewpoint);
            }
            else
            {
                Viewpoints.Remove(viewpoint);

                var viewpointModelToDelete = _publishedViewpointsWithFolders
                    .FirstOrDefault(vp => vp.Guid == viewpoint.Guid);

                if (viewpointModelToDelete != null)
                {
                    SetViewpointState(viewpointModelToDelete, false);
                }

                _isViewpointsDataChanged = true;

                UpdateDeletedViewpoints(viewpoint);
            }

            DeleteParentIfNoPeers(parentGuid);

            DeselectParentIfNoPeers(parentGuid);

            UpdateViewpointsToExport(false);
        }

        private void OnDismissDrawingSheetError()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _drawingSheetError, null, null);
        }

        private void OnDismissHomeViewpointError()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _homeViewpointError, null, null);
        }

        private void OnHomeViewpointClick()
        {
            UpdateHomeViewpointButton();
        }

        /// <summary>
        /// Publish mode hands a copy of the current state to the Publish pane and keeps this pane's
        /// data. Edit mode switches to Models, sends only the changed parts, and then resets.
        /// </summary>
        private void OnPublishOrEditModelClick()
        {
            if (IsPublishVersionView)
            {
                var updateParameter = CreateUpdateViewNavigationParameter(_currentBimModel,
                    _homeViewpoint, IsLocalPublish, Plans, Status, _deletedPublishedViewpoints, Viewpoints);

                PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
                {
                    NavigatingTo = PublishPaneView.Publish,
                    NavigatingFrom = PublishPaneView.PublishVersionOrEdit,
                    Parameter = updateParameter
                }, null, null);
            }
            else
            {
                PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Models, null, null);

                var editParameter = CreateEditViewNavigationParameter();

                PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
                {
                    NavigatingTo = PublishPaneView.Models,
                    NavigatingFrom = PublishPaneView.PublishVersionOrEdit,
                    Parameter = editParameter
                }, null, null);

                // Runs after the parameter is built, because CreateEditViewNavigationParameter
                // reads the lists that ResetUi clears.
                ResetUi();
            }
        }

        /// <summary>
        /// Removes the first plan with the id and re-validates; an id that is not present changes
        /// nothing.
        /// </summary>
        private void OnRemoveClick(long planId)
        {
            for (var i = 0; i < Plans.Count; i++)
            {
                if (Plans[i].Id != planId) continue;
                
                Plans.RemoveAt(i);
                    
                ValidateFields();
                
                break;
            }
        }

        /// <summary>
        /// Restarting the timer on each event means the snapshot is taken only after events stop.
        /// Example: camera events every 100 ms with a 500 ms interval give one snapshot 500 ms
        /// after the last event.
        /// </summary>
        private void OnViewpointChanged(object sender, EventArgs e)
        {
            ShowSpinner = true;
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        /// <summary>
        /// Success callback of the image upload: it marks the home viewpoint as changed, stores the
        /// uploaded object's uuid and posts the viewpoint. The result returns through
        /// OnPostBimViewpoint.
        /// </summary>
        private void OnViewpointSnapshotUpload(string completedPath, string completedGuid)
        {
            _isHomeViewpointChanged = true;
            _homeViewpoint.SnapshotUuid = completedGuid;
            var bimViewpointsMediator = new BimViewpointsMediator();
            bimViewpointsMediator.PostBimViewpoint(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _homeViewpoint, GetType());
        }

        /// <summary>
        /// Shared by upload failure and by the download failure in UpdateHomeViewpointButton. It
        /// restores the button and the hidden spinner so the user can retry.
        /// </summary>
        private void OnUploadFail(string failedPath, string s)
        {
            PubSub.Instance.Publish(Notification.MessageAddPublish, _homeViewpointError, null, null);
            HomeViewpointButtonText = Resources.Edit;
            HomeViewpointButtonEnabled = true;
            ShowSpinner = false;
        }

        private void ResetHomeViewpoint()
        {
            ShowHomeViewpoint = false;
            ShowInstructions = false;
            HomeViewpointButtonEnabled = true;
            // The button offers Add when the revision has no viewpoints and Edit otherwise.
            HomeViewpointButtonText = _currentBimModel.CurrentRevision.Viewpoints.Count > 0 ? Resources.Edit : Resources.Add;
            _homeViewpoint = null;
            _isHomeViewpointChanged = false;
        }

        /// <summary>
        /// Returns every list, flag and home viewpoint state to empty. _isViewpointsDataChanged is
        /// cleared only here, because validation never clears it.
        /// </summary>
        private void ResetUi()
        {
            Plans.Clear();
            _publishedPlans.Clear();
            Viewpoints.Clear();
            _deletedPublishedViewpoints.Clear();
            _userDeletedPublishedViewpoints.Clear();
            _viewpointsToExport.Clear();
            _publishedViewpoints.Clear();
            _publishedViewpointsWithFolders.Clear();
            ResetHomeViewpoint();
            Title = string.Empty;
            _isViewpointsDataChanged = false;
            UpdateSectionBoxWarning();
        }

        /// <summary>
        /// Any saved-viewpoint change in the document other than viewing one leaves for the Models
        /// pane and discards the lists built from the saved viewpoints.
        /// </summary>
        private void SavedViewpointChanged(object sender, SavedItemChangedEventArgs args)
        {
            if (_currentView != PublishPaneView.PublishVersionOrEdit ||
                args.Action == SavedItemChangedAction.Viewed)
            {
                return;
            }

            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Models, null, null);

            ResetUi();
        }

        /// <summary>
        /// Scales the debounce interval with the open file's size: megabytes rounded, clamped to
        /// 50..150, times 10 ms. Example: 80,000,000 bytes gives 80 and 800 ms; 20 MB gives 500 ms;
        /// 400 MB gives 1500 ms. A path that is not rooted or does not exist, as for an unsaved
        /// document, gets 500 ms.
        /// </summary>
        private void SetDebounceTimer()
        {
            var fullPath = Application.ActiveDocument.CurrentFileName;
            var fileSizeInBytes = 0;

            if (!(Path.IsPathRooted(fullPath) && File.Exists(fullPath)))
            {
                _debounceTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                return;
            }

            if (!string.IsNullOrEmpty(fullPath))
            {
                var fileInfo = new FileInfo(fullPath);
                fileSizeInBytes = (int) fileInfo.Length;
            }

            // From here the variable holds megabytes, not bytes.
            fileSizeInBytes = (int) Math.Round(fileSizeInBytes / 1000000.0);
            fileSizeInBytes = Math.Max(fileSizeInBytes, 50);
            fileSizeInBytes = Math.Min(fileSizeInBytes, 150);
            var intervalInMilliseconds = fileSizeInBytes * 10;
            _debounceTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(intervalInMilliseconds) };
        }

        /// <summary>
        /// Uses the revision's first viewpoint as the current home viewpoint and keeps its Id. No
        /// snapshot uuid is set, so the existing image is kept unless a new one is uploaded.
        /// </summary>
        private void SetHomeViewpoint()
        {
            if (_currentBimModel.CurrentRevision.Viewpoints.Count > 0)
            {
                ShowHomeViewpoint = true;
                HomeViewpointSnapshotPath = _currentBimModel.CurrentRevision.Viewpoints[0].Snapshot.Url;
                _homeViewpoint = new BimViewpoint
                {
                    Id = _currentBimModel.CurrentRevision.Viewpoints[0].Id,
                    CameraData = _currentBimModel.CurrentRevision.Viewpoints[0].CameraData,
                    RedlinesData = _currentBimModel.CurrentRevision.Viewpoints[0].RedlinesData,
                    BimFileId = _currentBimModel.CurrentRevision.BimFileId
                };
                HandleSnapshotEvents(false);
                HomeViewpointButtonText = Resources.Edit;
            }
        }

        /// <summary>
        /// Selects the status whose InternalName equals the revision's Suitability. If none
        /// matches, Status keeps its earlier value.
        /// </summary>
        private void SetStatus()
        {
            foreach (var status in Statuses)
            {
                if (!status.InternalName.Equals(_currentBimModel.CurrentRevision.Suitability)) continue;

                Status = status;

                break;
            }
        }

        /// <summary>
        /// Checked, expanded and visible always change together; a null item is ignored so lookups
        /// that may fail can be passed straight in.
        /// </summary>
        private void SetViewpointState(ViewpointItemModel savedViewpoint, bool flag)
        {
            if (savedViewpoint == null)
            {
                return;
            }

            savedViewpoint.IsChecked = flag;
            savedViewpoint.IsExpanded = flag;
            savedViewpoint.IsVisible = flag;
        }

        private void TakeSnapshot()
        {
            NavisworksViews.TakeSnapshot(HomeViewpointSnapshotPath);
            // The path is unchanged, so the notification is raised explicitly to make bindings
            // read the rewritten image again.
            NotifyPropertyChanged(nameof(HomeViewpointSnapshotPath));
        }
        
        /// <summary>
        /// Only placeholder items matter here. The matching server viewpoint, found by Id, moves
        /// from the associate list to the disassociate list, so the request unlinks it instead of
        /// keeping it.
        /// </summary>
        private void UpdateDeletedViewpoints(ViewpointItemModel viewpoint)
        {
            if (!viewpoint.IsDeleted)
            {
                return;
            }

            var viewpointToFind = _deletedPublishedViewpoints
                .FirstOrDefault(vp => vp.Id == viewpoint.Id);

            if (viewpointToFind == null)
            {
                return;
            }

            _userDeletedPublishedViewpoints.Add(viewpointToFind);

            _deletedPublishedViewpoints.Remove(viewpointToFind);
        }

        /// <summary>
        /// Acts on the button text as its state. Edit or Add starts a live preview into a new temp
        /// PNG and switches the button to Save. Save captures the camera and redlines, uploads the
        /// image and waits for the callbacks. Any other text simply reverts the button to Edit.
        /// </summary>
        private void UpdateHomeViewpointButton()
        {
            if (HomeViewpointButtonText == Resources.Edit || HomeViewpointButtonText == Resources.Add)
            {
                ShowSpinner = true;
                // A new file name per capture, so each preview writes to its own temp file.
                HomeViewpointSnapshotPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                TakeSnapshot();
                ShowInstructions = true;
                ShowHomeViewpoint = true;
                HandleSnapshotEvents(true);
                HomeViewpointButtonText = Resources.Save;
                ShowSpinner = false;
            }
            else if (HomeViewpointButtonText == Resources.Save)
            {
                HandleSnapshotEvents(false);
                ShowInstructions = false;
                ShowSpinner = true;
                HomeViewpointButtonEnabled = false;
                // The camera is read from a copy of the current viewpoint, then converted.
                var camera = CameraConverter.ToBcfCamera(Application.ActiveDocument.CurrentViewpoint.CreateCopy().GetCamera(), true);
                var redline = Application.ActiveDocument.ActiveView.GetRedlines();
                var uuid = Guid.NewGuid();

                // The new viewpoint has no Id until the server responds through
                // OnPostBimViewpoint.
                _homeViewpoint = new BimViewpoint
                {
                    CameraData = camera,
                    RedlinesData = redline,
                    BimFileId = lazyLoader.BimFile.Id
                };

                // When the snapshot path is not a local file, it is treated as the published image
                // URL. It is downloaded, with the bearer token when it is on the API host, into a
                // temp file named by the new uuid, so the upload always reads a local file.
                if (!File.Exists(HomeViewpointSnapshotPath))
                {
                    var authToken = OAuthHelper.Instance.AccessToken;
                    var tempFilePath = Path.GetTempPath();
                    var tempFileName = Path.Combine(tempFilePath, uuid + ".png");

                    using (var client = new WebClient())
                    {
                        if (OAuthHelper.SendsTokenTo(HomeViewpointSnapshotPath))
                        {
                            client.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + authToken);
                        }
                        try
                        {
                            client.DownloadFile(HomeViewpointSnapshotPath, tempFileName);
                        }
                        catch (WebException)
                        {
                            OnUploadFail(HomeViewpointSnapshotPath, null);
                            return;
                        }
                    }

                    HomeViewpointSnapshotPath = tempFileName;
                }

                var amazonS3Mediator = new S3Mediator();
                // The object is uploaded as uuid.png. On success OnViewpointSnapshotUpload stores
                // the same uuid and posts the viewpoint. On failure the error footer is shown,
                // the button is re-enabled and the spinner is hidden.
                amazonS3Mediator.UploadPathImproved(
                    lazyLoader.BimFile.CompanyId,
                    lazyLoader.BimFile.ProjectId,
                    HomeViewpointSnapshotPath,
                    "image/png",
                    uuid + ".png",
                    OnViewpointSnapshotUpload,
                    OnUploadFail);
            }
            else
            {
                HandleSnapshotEvents(false);
                HomeViewpointButtonText = Resources.Edit;
            }

            // In the Save branch the button still reads Save, so publishing stays disabled until
            // the post callback sets it back to Edit.
            ValidateFields();
        }

        /// <summary>
        /// Walks up the passed array by ParentGuid, checking and showing each ancestor. It stops at
        /// a root item or when a parent is not in the array.
        /// </summary>
        private void UpdateParentHierarchy(
            ViewpointItemModel[] viewpoints,
            ViewpointItemModel childViewpoint)
        {
            var parent = viewpoints.FirstOrDefault(vp => vp.Guid == childViewpoint.ParentGuid);

            if (parent == null) return;

            parent.IsChecked = true;
            parent.IsVisible = true;

            if (parent.ParentGuid != Guid.Empty)
            {
                UpdateParentHierarchy(viewpoints, parent);
            }
        }
        
        /// <summary>
        /// Each call replaces the export list with a new one. true records it as the baseline, as
        /// after loading; false re-validates, as after an edit.
        /// </summary>
        private void UpdateViewpointsToExport(bool updatePublishedViewpoints)
        {
            _viewpointsToExport = Viewpoints.Where(vp => !vp.IsGroup && !vp.IsDeleted).ToList();

            if (updatePublishedViewpoints)
            {
                _publishedViewpoints.Clear();
                _publishedViewpoints.AddRange(_viewpointsToExport);
            }
            else
            {
                ValidateFields();
            }
        }

        /// <summary>
        /// Recomputes the add and publish buttons in a fixed order: viewpoint limit, then no
        /// sheets, then mode-specific checks. The limit footer is always removed first and shown
        /// again only while over the limit, so it never lingers after the count drops. Edit mode
        /// also recomputes the change flags.
        /// </summary>
        private void ValidateFields()
        {
            if (_currentView != PublishPaneView.PublishVersionOrEdit)
            {
                return;
            }

            AddViewpointsButtonEnabled = _viewpointsToExport.Count < MaxViewpointCount;

            PubSub.Instance.Publish(Notification.MessageRemovePublish, _maxViewpointsError, null, null);

            if (_viewpointsToExport.Count > MaxViewpointCount)
            {
                _maxViewpointsError.Message = string.Format(Resources.ErrorMaxViewpointsRemove,
                    MaxViewpointCount, _viewpointsToExport.Count - MaxViewpointCount);

                PubSub.Instance.Publish(Notification.MessageAddPublish, _maxViewpointsError, null, null);

                PublishOrEditButtonEnabled = false;
            }
            else if (Plans.Count == 0)
            {
                PublishOrEditButtonEnabled = false;
            }
            else if (IsPublishVersionView)
            {
                if (Status == null)
                {
                    PublishOrEditButtonEnabled = false;
                }
                else if (HomeViewpointSnapshotPath == null || HomeViewpointButtonText != Resources.Edit)
                {
                    PublishOrEditButtonEnabled = false;
                }
                else
                {
                    PublishOrEditButtonEnabled = true;
                }
            }
            else
            {
                // A status counts as changed only when one is selected and its InternalName
                // differs from the revision's Suitability.
                _isStatusChanged = (Status != null) && !Status.InternalName.Equals(_currentBimModel.CurrentRevision.Suitability);

                _isSheetDataChanged = false;
                
                // Sheets changed when any baseline plan is missing from Plans, or any current plan
                // is missing from the baseline, compared by Id.
                foreach (var plan in _publishedPlans)
                {
                    var planToFind = Plans.FirstOrDefault(p => p.Id == plan.Id);

                    if (planToFind != null) continue;
                    
                    _isSheetDataChanged = true;

                    break;
                }

                if (!_isSheetDataChanged)
                {
                    foreach (var plan in Plans)
                    {
                        var planToFind = _publishedPlans.FirstOrDefault(p => p.Id == plan.Id);

                        if (planToFind != null) continue;
                        
                        _isSheetDataChanged = true;
                        break;
                    }
                }

                // Skipped once the flag is set, because it stays set until ResetUi; otherwise the
                // two Guid diffs against the baseline are checked.
                if (!_isViewpointsDataChanged)
                {
                    foreach (var viewpoint in _viewpointsToExport)
                    {
                        var viewpointToFind = _publishedViewpoints.FirstOrDefault(vp => vp.Guid == viewpoint.Guid);

                        if (viewpointToFind != null) continue;
                        
                        _isViewpointsDataChanged = true;
                        break;
                    }

                    if (!_isViewpointsDataChanged)
                    {
                        foreach (var viewpoint in _publishedViewpoints)
                        {
                            var viewpointToFind = _viewpointsToExport.FirstOrDefault(vp => vp.Guid == viewpoint.Guid);

                            if (viewpointToFind != null) continue;
                            
                            _isViewpointsDataChanged = true;
                            break;
                        }
                    }
                }

                // Edit mode enables the button when any part differs from what was loaded.
                PublishOrEditButtonEnabled = _isHomeViewpointChanged || _isStatusChanged ||
                                             _isSheetDataChanged || _isViewpointsDataChanged;
            }
        }

        private void UpdateSectionBoxWarning()
        {
            // Shown only in publish mode, and only when clipping planes are disabled.
            ShowSectionBoxWarning = IsPublishVersionView && !NavisworksViews.GetClipPlanes().Enabled;
        }

        #endregion
    }
}

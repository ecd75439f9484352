/*
 * Drives the form for creating a coordination issue from the current Navisworks view. Entering the
 * Create view captures a first snapshot and subscribes to viewpoint changes. A debounce timer then
 * refreshes the active snapshot image once the camera stops moving. Snapshot 0 also supplies the
 * camera, section and redline data for the issue's single viewpoint. On create, the issue is
 * queued while its image paths are published for upload, and it is posted only after OnUploadPaths
 * reports the uploaded ids. Eight configurable fields are validated and combined into FormIsValid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Templates;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public class CreateViewModel : BaseViewModel, IOnGetBimFile, IOnPostBimFile, IOnGetProject, IOnUploadPaths, IViewChange
    {
        /// <summary>
        /// Issues created but not yet posted, held until an upload response arrives whose keys
        /// contain the issue's first attachment path.
        /// </summary>
        private readonly List<CoordinationIssue> _waitingImageUpload = new List<CoordinationIssue>();
        /// <summary>
        /// Obtained each time the Create view opens; every viewpoint change restarts it, so
        /// DebounceComplete runs only after the view has stayed still for the timer's interval.
        /// </summary>
        private DispatcherTimer _debounceTimer;
        private VeldalinProject _currentProject;
        private BimFile _bimFile;

        private readonly IConfigurableFieldSetsManager _configurableFieldSetsManager;
        /// <summary>
        /// Captured only when snapshot 0 is active during TakeSnapshot, and read by OnCreateClick
        /// to build the issue's one viewpoint.
        /// </summary>
        private string _sectionsData;
        private string _cameraData;
        private string _redlinesData;
        
        private ConfigurableFieldProperty<VeldalinUser> _assignee;
        private ConfigurableFieldProperty<string> _description;
        private ConfigurableFieldProperty<DateTime?> _dueDate;
        private ImageSource _instructionsImage;
        private ConfigurableFieldProperty<string> _issueType;
        private ConfigurableFieldProperty<VeldalinLocation> _location;
        private ConfigurableFieldProperty<string> _priority;
        private bool _showInstructions;
        private bool _showSpinner;
        private ConfigurableFieldProperty<string> _title;
        private ConfigurableFieldProperty<VeldalinTrade> _trade;

        public RelayCommand BackClick { get; }
        public RelayCommand CreateClick { get; }
        public RelayCommand SnapshotClear { get; }
        public RelayCommand SnapshotClick { get; }

        public string PathSnapshot { get; set; }
        public ObservableCollection<SnapshotViewModel> Snapshots { get; } = new ObservableCollection<SnapshotViewModel>();

        #region Observable Properties

        public ObservableCollection<VeldalinUser> Assignees => lazyLoader.Assignees;

        public ConfigurableFieldProperty<VeldalinUser> Assignee
        {
            get => _assignee;
            set => SetField(ref _assignee, value, nameof(Assignee));
        }

        public ConfigurableFieldProperty<string> Description
        {
            get => _description; 
            set => SetField(ref _description, value, nameof(Description));
        }

        public ConfigurableFieldProperty<DateTime?> DueDate
        {
            get => _dueDate; 
            set => SetField(ref _dueDate, value, nameof(DueDate));
        }

        /// <summary>
        /// True only when all eight fields pass their validators; change notifications for it are
        /// raised by IsValidChanged in SetupConfigurableFields, not by this getter.
        /// </summary>
        public bool FormIsValid
        {
            get =>
                Assignee.IsValid &&
                Description.IsValid &&
                DueDate.IsValid &&
                IssueType.IsValid &&
                Location.IsValid &&
                Priority.IsValid &&
                Title.IsValid &&
                Trade.IsValid;
        }

        public ImageSource InstructionsImage
        {
            get => _instructionsImage; 
            set => SetField(ref _instructionsImage, value, nameof(InstructionsImage));
        }

        public Dictionary<string, string> IssueTypes { get; }

        public ConfigurableFieldProperty<string> IssueType
        {
            get => _issueType; 
            set => SetField(ref _issueType, value, nameof(IssueType));
        }
        
        public ObservableCollection<VeldalinLocation> Locations => lazyLoader.Locations;

        public ConfigurableFieldProperty<VeldalinLocation> Location
        {
            get => _location; 
            set => SetField(ref _location, value, nameof(Location));
        }

        /// <summary>
        /// Maps priority identifiers to localized display text.
        /// </summary>
        public Dictionary<string, string> Priorities { get; } = new Dictionary<string, string>
        {
            { "low", Resources.PriorityLow },
            { "medium", Resources.PriorityMedium },
            { "high", Resources.PriorityHigh },
            { "critical", Resources.PriorityCritical }
        };
        
        public ConfigurableFieldProperty<string> Priority
        {
            get => _priority; 
            set => SetField(ref _priority, value, nameof(Priority));
        }
        
        public bool ShowInstructions
        {
            get => _showInstructions; 
            set => SetField(ref _showInstructions, value, nameof(ShowInstructions));
        }

        public bool ShowSpinner
        {
            get => _showSpinner; 
            set => SetField(ref _showSpinner, value, nameof(ShowSpinner));
        }
        
        public ConfigurableFieldProperty<string> Title
        {
            get => _title; 
            set => SetField(ref _title, value, nameof(Title));
        }

        public ConfigurableFieldProperty<VeldalinTrade> Trade
        {
            get => _trade;
            set => SetField(ref _trade, value, nameof(Trade));
        }

        public ObservableCollection<VeldalinTrade> Trades => lazyLoader.Trades;
        [ObservesLazyLoaderProperty]
        public bool LoadingAssignees => lazyLoader.LoadingAssignees;
        [ObservesLazyLoaderProperty]
        public bool LoadingLocations => lazyLoader.LoadingLocations;
        [ObservesLazyLoaderProperty]
        public bool LoadingTrades => lazyLoader.LoadingTrades;
        
        #endregion
        
        /// <summary>
        /// SetupConfigurableFields runs before the commands and handlers are wired, so the field
        /// properties already exist by the time the view can bind or validate them.
        /// </summary>
        public CreateViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IConfigurableFieldSetsManager configurableFieldSetsManager) : base(lazyLoader, logger)
        {
            _configurableFieldSetsManager = configurableFieldSetsManager;
            SetupConfigurableFields();

            BackClick = new RelayCommand(_ => OnBackClick());
            CreateClick = new RelayCommand(_ => OnCreateClick());
            SnapshotClear = new RelayCommand(model => OnSnapshotClear((ButtonSnapshotModel)model));
            SnapshotClick = new RelayCommand(model => OnSnapshotClick((SnapshotViewModel)model));

            // The lazy loader owns these collections; forwarding their changes re-raises the
            // pass-through properties so bindings see newly loaded items.
            lazyLoader.Assignees.CollectionChanged += (sender, e) => NotifyPropertyChanged(nameof(Assignees));
            lazyLoader.Locations.CollectionChanged += (sender, e) => NotifyPropertyChanged(nameof(Locations));
            lazyLoader.Trades.CollectionChanged += (sender, e) => NotifyPropertyChanged(nameof(Trades));

            // Entries are sorted by their localized text, so the order follows the UI language
            // rather than the keys.
            IssueTypes = new Dictionary<string, string>
                {
                    { "building_code", Resources.BuildingCode },
                    { "clash", Resources.Clash },
                    { "client_feedback", Resources.ClientFeedback },
                    { "constructability", Resources.Constructability },
                    { "coordination", Resources.Coordination },
                    { "design_review", Resources.DesignReview },
                    { "existing_condition", Resources.ExistingCondition },
                    { "requirement_change", Resources.RequirementChange },
                }.OrderBy(x => x.Value)
                .ToDictionary(x => x.Key, x => x.Value);
            // Added after sorting so it stays out of the alphabetical ordering of the other types.
            IssueTypes.Add("other", Resources.Other);
        }

        /// <summary>
        /// A failed project fetch clears the current project, which makes OnCreateClick return
        /// without creating anything.
        /// </summary>
        public void OnGetProject(VeldalinProject project, bool success)
        {
            _currentProject = success ? project : null;
            DueDate.ResetValue();
        }

        /// <summary>
        /// Entering Create starts a capture session; switching to any other view ends it and
        /// rebuilds the snapshot slots for the next visit.
        /// </summary>
        public void ViewChange(PluginView view)
        {
            switch (view)
            {
                case PluginView.Create:
                    var currentViewpoint = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CreateViewpointCopy();
                    var tempChanged = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CreateViewpointCopy();
                    //force a camera change so as to update camera before saving first snapshot so navisworks won't late update after save and mess up
                    tempChanged.Position = new Point3D(tempChanged.Position.X, tempChanged.Position.Y, tempChanged.Position.Z + 1);
                    // Applying the nudged copy and then the saved one leaves the camera where it
                    // was.
                    Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CopyViewpointFrom(tempChanged);
                    Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CopyViewpointFrom(currentViewpoint);
                    lazyLoader.LazyLoadAssignees();
                    lazyLoader.LazyLoadLocations();
                    lazyLoader.LazyLoadTrades();
                    // OnSnapshotClick needs Snapshots to already hold the slots that ResetFields
                    // adds when leaving this view. Selecting slot 0 sets PathSnapshot before the
                    // first TakeSnapshot writes to it.
                    _debounceTimer = NavisworksViews.GetDebounceTimer();
                    OnSnapshotClick(Snapshots[0]);
                    TakeSnapshot();
                    // Handlers are attached after the initial snapshot, so that capture does not
                    // itself start the debounce.
                    _debounceTimer.Tick += DebounceComplete;
                    // Both document transactions and camera changes count as view changes, so
                    // edits such as sectioning or redlining also refresh the image.
                    Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded += OnViewpointChanged;
                    Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed += OnViewpointChanged;
                    Title.ResetValue();
                    Description.ResetValue();
                    break;
                default:
                    // Each handler removed here matches a subscription made on entering Create, so
                    // a later visit does not add a duplicate handler.
                    Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded -= OnViewpointChanged;
                    Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Changed -= OnViewpointChanged;
                    _debounceTimer?.Stop();
                    ResetFields();
                    ShowSpinner = false;
                    break;
            }
        }

        /// <summary>
        /// Each call stops and restarts the timer, so a burst of changes produces one snapshot
        /// after the last change. The spinner stays visible until DebounceComplete hides it.
        /// </summary>
        private void OnViewpointChanged(object sender, EventArgs e)
        {
            ShowSpinner = true;
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }
        
        /// <summary>
        /// The timer is stopped after the capture so it fires once per burst of view changes.
        /// </summary>
        private void DebounceComplete(object sender, EventArgs e)
        {
            TakeSnapshot();
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        /// <summary>
        /// Writes the current view image to PathSnapshot and assigns that path to every active
        /// slot; OnSnapshotClick keeps one slot active at a time.
        /// </summary>
        private void TakeSnapshot()
        {
            NavisworksViews.TakeSnapshot(PathSnapshot);
            ShowInstructions = false;
            foreach (var snapshot in Snapshots.Where(x => x.IsActive))
            {
                snapshot.Path = PathSnapshot;
                // Only the first slot supplies viewpoint data, so snapshots 1 to 3 carry images
                // alone.
                if (snapshot.Index == 0)
                {
                    _sectionsData = NavisworksViews.GetClipPlanesJson(false);
                    _cameraData = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint
                        .CreateCopy()
                        .GetCamera();
                    _redlinesData = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.GetRedlines();
                }
            }
            NotifyPropertyChanged(nameof(PathSnapshot));
            NotifyPropertyChanged(nameof(Snapshots));
        }

        /// <summary>
        /// Rebuilds the four fixed slots: slot 0 is the default view and cannot be created by the
        /// user, while slots 1 to 3 start empty with creation enabled.
        /// </summary>
        private void ResetFields()
        {
            Snapshots.Clear();
            Snapshots.Add(new SnapshotViewModel());
            Snapshots.Add(new SnapshotViewModel {CanCreate = true, Index = 1});
            Snapshots.Add(new SnapshotViewModel {CanCreate = true, Index = 2});
            Snapshots.Add(new SnapshotViewModel {CanCreate = true, Index = 3});
        }

        /// <summary>
        /// Requires a loaded project and a BIM file from OnGetBimFile or OnPostBimFile. Unset
        /// assignee, location or trade values are sent with id 0.
        /// </summary>
        private void OnCreateClick()
        {
            if (_currentProject == null)
            {
                return;
            }
            _logger.Debug("Creating issue: " + Title.Value);
            // Attachments include every slot, so slots without an image produce attachments with a
            // null path. The issue stores the paths themselves, so ResetFields later replacing the
            // slot view models does not change them.
            var issue = new CoordinationIssue
            {
                Attachments = Snapshots.Select(s => new CoordinationIssueAttachment { Path = s.Path }).ToArray(),
                Assignee = new CoordinationIssueUser
                {
                    Id = Assignee.Value?.Id ?? 0,
                    CompanyName = Assignee.Value?.Company
                },
                CoordinationIssueFileId = _bimFile.Id,
                Description = Description.Value,
                CreationSource = "navisworks",
                DueDate = DueDate.Value,
                Guid = Guid.NewGuid(),
                IssueType = IssueType?.Value,
                Location = new CoordinationIssueLocation {Id = Location.Value?.Id ?? 0},
                Priority = Priority?.Value,
                ProjectId = _currentProject.ProjectId,
                Status = "open",
                Title = Title?.Value,
                Trade = new CoordinationIssueTrade {Id = Trade.Value?.Id ?? 0},
                Viewpoints = new[]
                {
                    new CoordinationIssueViewpoint
                    {
                        CameraData = CameraConverter.ToBcfCamera(_cameraData, false),
                        RedlinesData = _redlinesData,
                        SectionsData = _sectionsData
                    }
                }
            };
            // The issue waits here until OnUploadPaths matches it by its first attachment path,
            // which is snapshot 0's file.
            _waitingImageUpload.Add(issue);
            // Only slots that have an image file path are uploaded.
            string[] paths = Snapshots.Where(s => s.Path != null).Select(i => i.Path).ToArray();
            PubSub.Instance.Publish(Notification.UploadPaths, paths);
            // Switching to the list view triggers ViewChange, which unsubscribes the handlers and
            // resets the snapshots.
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
        }

        private void OnBackClick() => PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);

        /// <summary>
        /// Makes the chosen slot the one TakeSnapshot writes to. A slot without a path gets a new
        /// temporary .png path, and the capture instructions are shown.
        /// </summary>
        private void OnSnapshotClick(SnapshotViewModel model)
        {
            foreach (var snapshot in Snapshots)
            {
                if (snapshot != null)
                {
                    snapshot.IsActive = false;
                }
            }

            var activeSnapshot = Snapshots[model.Index];
            var isDefaultIndex = model.Index == 0;
            model.IsActive = true;
            model.CanClear = !isDefaultIndex;
            model.CanCreate = false;
            if (activeSnapshot.Path == null)
            {
                activeSnapshot.Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                ShowInstructions = true;
            }

            // A new non-default slot starts as a copy of the nearest earlier slot whose file
            // exists. For example, clicking slot 2 checks slot 1 and then slot 0; if only slot 0
            // has a file, that image is copied. If no earlier file is found, the copy is taken
            // from slot 0's path.
            if (!isDefaultIndex && !File.Exists(activeSnapshot.Path))
            {
                SnapshotViewModel image = Snapshots[0];
                for (int i = model.Index - 1; i >= 0; i--)
                {
                    if (File.Exists(Snapshots[i].Path))
                    {
                        image = Snapshots[i];
                        break;
                    }
                }
                File.Copy(image.Path, activeSnapshot.Path);
            }

            // PathSnapshot now names this slot's file, so the next debounced capture overwrites
            // this image.
            PathSnapshot = activeSnapshot.Path;
            model.Path = activeSnapshot.Path;
            NotifyPropertyChanged(nameof(PathSnapshot));
            NotifyPropertyChanged(nameof(Snapshots));
        }

        /// <summary>
        /// Returns the slot to its empty state, so clicking it again gets a new path and copies an
        /// earlier image.
        /// </summary>
        private void OnSnapshotClear(ButtonSnapshotModel model)
        {
            Snapshots[model.SnapshotIndex].Path = null;
            Snapshots[model.SnapshotIndex].IsActive = false;
            Snapshots[model.SnapshotIndex].CanClear = false;
            Snapshots[model.SnapshotIndex].CanCreate = true;
            ShowInstructions = false;
            NotifyPropertyChanged(nameof(Snapshots));
        }

        /// <summary>
        /// Both the fetch and the post callbacks keep the latest successful BIM file, whose id
        /// OnCreateClick uses. A failed call leaves the previous value in place.
        /// </summary>
        public void OnGetBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                _bimFile = bimFile;
            }
        }

        public void OnPostBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                _bimFile = bimFile;
            }
        }

        /// <summary>
        /// Posts at most one queued issue per response: the first issue whose snapshot 0 path is a
        /// key in the returned map. All returned uuids are attached to that issue.
        /// </summary>
        public void OnUploadPaths(Dictionary<string, string> uuids, bool success)
        {
            if (!success)
            {
                return;
            }
            foreach (CoordinationIssue issue in _waitingImageUpload)
            {
                if (uuids.ContainsKey(issue.Attachments[0].Path))
                {
                    // Removing from the list during foreach is only valid because the loop breaks
                    // right after, before the enumerator advances again.
                    _waitingImageUpload.Remove(issue);
                    issue.UploadUuids = uuids.Values.ToArray();
                    PubSub.Instance.Publish(Notification.PostIssue, issue);
                    break;
                }
            }
        }

        /// <summary>
        /// Each field pairs its configured settings with an empty default value and a validator;
        /// for example, an empty Title fails StringNotEmptyValueValidator and makes FormIsValid
        /// false.
        /// </summary>
        private void SetupConfigurableFields()
        {
            // Listens on every field and turns changes of IsValid into a FormIsValid notification,
            // because FormIsValid is computed and raises no notification of its own.
            void IsValidChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(ConfigurableFieldProperty.IsValid))
                {
                    NotifyPropertyChanged(nameof(FormIsValid));
                }
            }

            try
            {
                var fields = _configurableFieldSetsManager.GetCoordinationIssueFields();
                Assignee = new ConfigurableFieldProperty<VeldalinUser>(
                    fields.Assignee,
                    new VeldalinUser(),
                    new VeldalinUserHasActualIdValidator()
                );
                Description = new ConfigurableFieldProperty<string>(
                    fields.Description,
                    string.Empty,
                    new StringNotEmptyValueValidator()
                );
                DueDate = new ConfigurableFieldProperty<DateTime?>(
                    fields.DueDate,
                    null,
                    new ObjectNotNullValidator<DateTime?>()
                );
                IssueType = new ConfigurableFieldProperty<string>(
                    fields.IssueType,
                    string.Empty,
                    new StringNotEmptyValueValidator()
                );
                Location = new ConfigurableFieldProperty<VeldalinLocation>(
                    fields.Location,
                    new VeldalinLocation(),
                    new VeldalinLocationHasActualIdValidator()
                );
                Priority = new ConfigurableFieldProperty<string>(
                    fields.Priority,
                    string.Empty,
                    new StringNotEmptyValueValidator()
                );
                Title = new ConfigurableFieldProperty<string>(
                    fields.Title,
                    string.Empty,
                    new StringNotEmptyValueValidator()
                );
                Trade = new ConfigurableFieldProperty<VeldalinTrade>(
                    fields.Trade,
                    new VeldalinTrade(),
                    new VeldalinTradeHasActualIdValidator()
                );

                Assignee.PropertyChanged += IsValidChanged;
                Description.PropertyChanged += IsValidChanged;
                DueDate.PropertyChanged += IsValidChanged;
                IssueType.PropertyChanged += IsValidChanged;
                Location.PropertyChanged += IsValidChanged;
                Priority.PropertyChanged += IsValidChanged;
                Title.PropertyChanged += IsValidChanged;
                Trade.PropertyChanged += IsValidChanged;

                // Later changes to the configured fields are applied to the existing property
                // objects, so bindings and the IsValidChanged subscriptions stay attached.
                _configurableFieldSetsManager.ConfigurableFieldSetsChanged += (sender, e) => UpdateConfigurableFields();
            }
            catch (KeyNotFoundException exception)
            {
                _logger.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Calls UpdateField on each existing property with the new settings instead of creating
        /// new properties, so entered values and event subscriptions are kept.
        /// </summary>
        private void UpdateConfigurableFields()
        {
            try
            {
                var fields = _configurableFieldSetsManager.GetCoordinationIssueFields();
                Assignee.UpdateField(fields.Assignee);
                Description.UpdateField(fields.Description);
                DueDate.UpdateField(fields.DueDate);
                IssueType.UpdateField(fields.IssueType);
                Location.UpdateField(fields.Location);
                Priority.UpdateField(fields.Priority);
                Title.UpdateField(fields.Title);
                Trade.UpdateField(fields.Trade);
            }
            catch (KeyNotFoundException exception)
            {
                _logger.Error(exception, exception.Message);
            }
        }
    }
}

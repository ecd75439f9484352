/*
 * Publishes the active Navisworks document as a model revision. The Publish view collects a title,
 * status, plans, saved viewpoints and a home viewpoint, and ValidateFields decides whether
 * publishing is allowed. Publishing is a chain of callbacks received through PubSub interfaces:
 * the model is created, then folders, snapshots and viewpoints are posted, then the work goes
 * either to the upload view or to a local export. The local path exports, compresses and uploads
 * PMF and SQLite files one after another, posts the revision and its links, then exports and
 * uploads PWF parts. Most callbacks act only when _currentView, set by ViewChangePublishPane,
 * matches, and ResetUi clears the shared publish state.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Clash;
using Veldalin.Vdc.Navisworks.Exporter;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using SevenZip.Compression.LZMA;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Threading;
using System.Windows.Threading;
using Timer = System.Windows.Forms.Timer;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    public class PublishViewModel : BaseViewModel, IAddViewpoints, ISubscriber, IFileNameChanged, IModelViewChange,
        IOnDeleteBimPlan, IOnGetBimModelRevisionPlans, IOnGetBimViewFolders, IOnPostBimGeometryFileBundle,
        IOnPostBimPlan, IOnPostBimModel, IOnPostBimModelRevision, IOnPostBimModelRevisionPlans, IOnPostBimViewpoint,
        IOnPostBimViewpoints, IOnPostBimViewpointAssociation, IOnPostBimModelRevisionViewpointsAssociation,
        IOnPostNestedBimViewFolders, IOnUploadPaths, IPublishCancel, IPublishError, IPublishProgress, IViewChangePublishPane
    {
        /// <summary>
        /// Created again by SetDebounceTimer each time the Publish view is entered. Its Tick runs
        /// DebounceComplete, which takes the home snapshot again once the user stops moving the
        /// view for a whole interval.
        /// </summary>
        private DispatcherTimer _debounceTimer;
        private readonly IAnalyticsHelper _analyticsHelper;

        // Alert items
        private readonly FooterItemViewModel _modelNameAlreadyInUse;
        /// <summary>
        /// Each footer alert is built once in the constructor and reused. The instance removed with
        /// MessageRemovePublish is therefore the same object that was added with MessageAddPublish.
        /// This one is shown when downloading, uploading or posting the home viewpoint fails.
        /// </summary>
        private readonly FooterItemViewModel _homeViewpointError;
        /// <summary>
        /// Added by PublishViewFolders and removed when the viewpoint folder, upload or batch steps
        /// finish or fail. It is also removed when the Publish view is entered from Models, so an
        /// interrupted run does not leave it behind.
        /// </summary>
        private readonly FooterItemViewModel _uploading;

        // Publish properties
        private BimViewpoint _homeViewpoint;
        /// <summary>
        /// Set in OnPostBimModelRevision. The association, plan, home viewpoint and PWF bundle
        /// steps read its Id afterwards, so they can only run after that callback has stored it.
        /// </summary>
        private BimModelRevision _revision;
        /// <summary>
        /// Keyed by temp snapshot path. PublishViewpoints fills it, OnUploadPaths stores the
        /// returned UUIDs on the matching values, and BatchPostBimViewpoints drains it in batches,
        /// so it is empty again once every batch has been sent.
        /// </summary>
        private readonly Dictionary<string, BimViewpoint> _bimViewpointsForUpload = new Dictionary<string, BimViewpoint>();
        /// <summary>
        /// Holds the viewpoints the server returned from each successful batch POST. These are
        /// later linked to the revision, or handed to the upload view as Id and Name pairs.
        /// </summary>
        private readonly List<BimViewpoint> _bimViewpoints = new List<BimViewpoint>();
        /// <summary>
        /// Viewpoints removed while editing an existing model, supplied by PublishVersion. They are
        /// appended to _bimViewpoints when the revision is created, so they are linked to it
        /// together with the current ones, and then cleared.
        /// </summary>
        private readonly List<BimViewpoint> _bimViewpointsDeleted = new List<BimViewpoint>();
        /// <summary>
        /// Folders loaded again in OnGetBimViewFolders. Whenever this list is empty, the folder
        /// lookups fall back to the cached lazyLoader.BimViewFolders.
        /// </summary>
        private readonly List<BimViewFolder> _folders = new List<BimViewFolder>();
        /// <summary>
        /// A new source is created on every Publish call and cancelled by PublishCancel or
        /// PublishError. Publish checks it between its long steps and hands its token to the PMF
        /// exporter.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        /// <summary>
        /// Returned by Application.BeginProgress at the start of Publish. PublishProgress uses it
        /// directly, while EndProgress checks it for null and disposal before ending the progress
        /// bar.
        /// </summary>
        private Progress _progress;
        private PublishPaneView _currentView;
        /// <summary>
        /// Every publish click sets this true, and PublishVersion sets it false. It decides the
        /// NavigatingFrom value in navigation events and is sent with the analytics start event.
        /// </summary>
        private bool _isPublishingNewModel;
        /// <summary>
        /// Recorded in StartPublish. TrackSuccessEvent subtracts it from the current time to report
        /// the processing time in seconds.
        /// </summary>
        private DateTime _starTime;
        /// <summary>
        /// The PMF and SQLite upload UUIDs are written in order by OnUploadPMFNext and read by
        /// CreateRevision. The four PWF part UUIDs below are written by OnUploadPWFNext and read by
        /// CreatePWFBundle.
        /// </summary>
        private string _s3PmfUuid;
        private string _s3SqlUuid;
        private string _s3MeshNodeUuid;
        private string _s3MeshUuid;
        private string _s3CellUuid;
        private string _s3NodeUuid;
        /// <summary>
        /// Marker passed to OnUploadPWFNext in place of a real UUID when a PWF part file is
        /// missing. CreatePWFBundle compares each part against it to decide whether a bundle is
        /// posted.
        /// </summary>
        private const string EmptyUuid = "00000000000000000000000000";
        /// <summary>
        /// Every progress update is raised to at least MinimumProgress. Only a value equal to
        /// MaximumProgress, passed by PublishComplete, ends the progress bar in PublishProgress.
        /// </summary>
        private const double MinimumProgress = 0.01;
        private const double MaximumProgress = 1;
        /// <summary>
        /// Stays null until Publish calls SetFileNames. OnUploadFail and CleanupPublishFiles test
        /// for null, because home snapshot uploads and cleanups can happen before any export.
        /// </summary>
        private Dictionary<FileName, string> FileNames;

        // General UI
        private bool _addViewpointsButtonEnabled;
        private string _homeViewpointButtonText;
        private bool _homeViewpointButtonEnabled;
        private string _homeViewpointSnapshotPath;
        /// <summary>
        /// Read by StartPublishOrFileUpload to choose between exporting here and handing the
        /// collected data to the upload view. PublishVersion copies it from the edit view's
        /// parameter.
        /// </summary>
        private bool _isLocalPublish;
        private bool _showSpinner;
        private bool _showInstructions;
        private bool _showLoading;
        private bool _showHomeViewpoint;
        private bool _showSectionBoxWarning;
        private Status _status;
        private bool _useExistingModel;
        private bool _useNewModel = true;
        private BimModel _currentBimModel;
        private string _title = string.Empty;
        private bool _publishButtonLoading;
        private bool _publishButtonEnabled;

        /// <summary>
        /// Keys of the dictionary that GetBoundaries returns. Export bounds stay in document units,
        /// revision bounds are converted to feet, and Rotation holds the section box angles in
        /// degrees, which SetExportBoundary converts to radians.
        /// </summary>
        public enum BoundaryName
        {
            MinExportBoundary, MaxExportBoundary, MinRevisionBoundary, MaxRevisionBoundary, Rotation
        };

        /// <summary>
        /// Keys of FileNames. Every temp file of one publish, plain or compressed, has an entry, so
        /// CleanupPublishFiles can delete all of them by walking the dictionary.
        /// </summary>
        private enum FileName
        {
            Sqlite, Pmf, PwfCell, PwfNode, PwfMeshNode, PwfMesh, CompressedPmf, CompressedSqlite
        };

        /// <summary>
        /// Filled from existing revision plans, from newly posted plans or from the edit view. At
        /// least one plan is needed to publish, and each plan is linked to the new revision by Id.
        /// </summary>
        public ObservableCollection<BimPlanItemViewModel> Plans { get; } = new ObservableCollection<BimPlanItemViewModel>();
        /// <summary>
        /// A flat list that represents the tree: groups and viewpoints are linked by ParentGuid.
        /// DeleteGroup and the expansion pass in ReBuildTree rely on each parent coming before its
        /// children.
        /// </summary>
        public ObservableCollection<ViewpointItemModel> Viewpoints { get; set; } = new ObservableCollection<ViewpointItemModel>();
        /// <summary>
        /// Only the leaf viewpoints of Viewpoints that are not flagged deleted.
        /// UpdateViewpointsToExport rebuilds it after every change to the tree, and it drives the
        /// viewpoint limit and the snapshot export.
        /// </summary>
        private List<ViewpointItemModel> _viewpointsToExport = new List<ViewpointItemModel>();
        /// <summary>
        /// When false, GetBoundaries returns only nulls, so both exporters ignore the section box.
        /// ResetUi sets it back to true.
        /// </summary>
        public bool RespectSectionsAndHidden { get; set; } = true;

        public RelayCommand AddSheetsClick { get; }
        public RelayCommand AddViewsClick { get; }
        public RelayCommand CancelClick { get; }
        public RelayCommand DeleteViewpointClick { get; }
        public RelayCommand HomeViewpointClick { get; }
        public RelayCommand PublishModelClick { get; }
        public RelayCommand RemoveClick { get; }
        public RelayCommand SectionBoxWarningLearnMoreClick { get; }
        public VeldalinDrawing Drawing { get; set; }
        public List<Status> Statuses => PublishStatus.Statuses;
        /// <summary>
        /// Built from the same Helpers.Constants.MaxViewpoints limit that ValidateFields uses to
        /// enable the add button.
        /// </summary>
        public string AddViewpointsToolTip => string.Format(Resources.ModelsMaxViewsLimit, Helpers.Constants.MaxViewpoints);

        public bool AddViewpointsButtonEnabled
        {
            get => _addViewpointsButtonEnabled;
            set => SetField(ref _addViewpointsButtonEnabled, value);
        }

        public string HomeViewpointButtonText
        {
            get => _homeViewpointButtonText;
            set => SetField(ref _homeViewpointButtonText, value);
        }

        public bool HomeViewpointButtonEnabled
        {
            get => _homeViewpointButtonEnabled;
            set => SetField(ref _homeViewpointButtonEnabled, value);
        }

        public string HomeViewpointSnapshotPath
        {
            get => _homeViewpointSnapshotPath;
            set
            {
                // This equality check, repeated in the other validating setters, keeps
                // ValidateFields from running when a property gets the value it already has.
                if (_homeViewpointSnapshotPath == value)
                    return;

                SetField(ref _homeViewpointSnapshotPath, value);
                // Home Viewpoint path changed, re-validate!
                ValidateFields();
            }
        }

        public bool IsLocalPublish
        {
            get => _isLocalPublish;
            set => SetField(ref _isLocalPublish, value);
        }

        public bool ShowSpinner
        {
            get => _showSpinner;
            set
            {
                if (_showSpinner == value)
                    return;

                SetField(ref _showSpinner, value);
                // The spinner turns off at the end of each capture, save or failure. Because this
                // setter validates again, the publish button follows the home viewpoint state
                // without a separate call.
                ValidateFields();
            }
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

        public Status Status
        {
            get => _status;
            set
            {
                if (_status == value)
                    return;

                SetField(ref _status, value);
                // Status changed, re-validate!
                ValidateFields();
            }
        }

        public bool UseExistingModel
        {
            get => _useExistingModel;
            set => SetField(ref _useExistingModel, value);
        }

        public bool UseNewModel
        {
            get => _useNewModel;
            set => SetField(ref _useNewModel, value);
        }

        public BimModel CurrentBimModel
        {
            get => _currentBimModel;
            set
            {
                if (_currentBimModel == value)
                    return;

                SetField(ref _currentBimModel, value);
                // Model changed, re-validate!
                ValidateFields();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                // The check compares the raw incoming text with the stored text. For example,
                // typing a single space into an empty title passes this check, yet TrimStart
                // stores the same empty string again.
                if (_title.Equals(value))
                    return;

                // Only leading spaces are trimmed while typing. Full trimming is applied when the
                // name is compared and when the model is posted.
                SetField(ref _title, value.TrimStart());
                // Model name changed, re-validate!
                ValidateFields();
            }
        }

        public bool PublishButtonLoading
        {
            get => _publishButtonLoading;
            set => SetField(ref _publishButtonLoading, value);
        }

        public bool PublishButtonEnabled
        {
            get => _publishButtonEnabled;
            set => SetField(ref _publishButtonEnabled, value);
        }

        /// <summary>
        /// Builds the three reusable footer alerts and wires each command to its handler. It then
        /// sets the home viewpoint button to its Add state, empties the viewpoint tree, and makes
        /// current-view changes refresh the section box warning.
        /// </summary>
        public PublishViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IAnalyticsHelper analyticsHelper)
            : base(lazyLoader, logger)
        {
            _analyticsHelper = analyticsHelper;

            _modelNameAlreadyInUse = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorModelNameExists,
                ButtonText = Resources.Dismiss,
                Action = OnDismissError
            };

            _homeViewpointError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.HomeViewpointCaptureError,
                ButtonText = Resources.Dismiss,
                Action = OnDismissHomeViewpointError
            };

            _uploading = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Load,
                Message = Resources.UploadingSnapshots + "..."
            };

            AddSheetsClick = new RelayCommand(_ => OnAddSheetsClick());
            AddViewsClick = new RelayCommand(_ => OnAddViewsClick());
            HomeViewpointClick = new RelayCommand(_ => OnHomeViewpointClick());
            CancelClick = new RelayCommand(_ => OnCancelClick());
            // The command parameters are cast without checks. The view must bind a
            // ViewpointItemModel here and a boxed long plan Id to RemoveClick.
            DeleteViewpointClick = new RelayCommand(param => OnDeleteViewpointClick((ViewpointItemModel)param));
            PublishModelClick = new RelayCommand(_ => OnPublishModelClick());
            RemoveClick = new RelayCommand(param => OnRemoveClick((long)param));
            SectionBoxWarningLearnMoreClick = new RelayCommand(_ => OnSectionBoxWarningLearnMoreClick());

            AddViewpointsButtonEnabled = true;
            ShowHomeViewpoint = false;
            ShowInstructions = false;
            ShowSectionBoxWarning = false;
            HomeViewpointButtonEnabled = true;
            HomeViewpointButtonText = Resources.Add;
            Title = string.Empty;
            Viewpoints.Clear();
            UpdateViewpointsToExport();

            // Every change to the current viewpoint reads the clip planes again. This keeps
            // ShowSectionBoxWarning in step with the view while the pane is open.
            Application.ActiveDocument.CurrentViewpoint.Changed += (sender, e) => UpdateSectionBoxWarning();
        }

        private void OnSectionBoxWarningLearnMoreClick()
        {
            Process.Start("https://support.vendor.example/products/online/user-guide/project-level/models/tutorials/add-a-section-box-to-a-model");
        }

        private void OnDismissError()
        {
            // Removes the exact alert instance that ValidateFields adds when the title duplicates
            // an existing model name.
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _modelNameAlreadyInUse);
        }

        private void OnDismissHomeViewpointError()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _homeViewpointError);
        }

        private void OnAddViewsClick()
        {
            // The pane switch is published first, then the navigation data. That data carries
            // _viewpointsToExport as its Parameter, so the add view receives the current
            // selection.
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.AddViewpoint);
            PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.AddViewpoint,
                NavigatingFrom = PublishPaneView.Publish,
                Parameter = _viewpointsToExport
            });
        }

        private void OnDeleteViewpointClick(ViewpointItemModel viewpoint)
        {
            // The parent Guid is captured before the item leaves the collection, so
            // DeleteParentIfNoPeers can still look for its remaining siblings afterwards.
            Guid parentGuid = viewpoint.ParentGuid;

            if (viewpoint.IsGroup)
            {
                DeleteGroup(viewpoint);
            }
            else
            {
                Viewpoints.Remove(viewpoint);
            }

            // Empty ancestors are pruned before the export list is rebuilt, so the validation that
            // follows sees the final tree.
            DeleteParentIfNoPeers(parentGuid);
            UpdateViewpointsToExport();
        }

        private void OnHomeViewpointClick()
        {
            UpdateHomeViewpointButton();
        }

        /// <summary>
        /// Ignored outside the Publish view. The ancestors of each checked viewpoint are checked
        /// and made visible first, so the tree keeps their folders when the checked items are
        /// copied in.
        /// </summary>
        public void AddViewpoints(ViewpointItemModel[] viewpoints)
        {
            if (_currentView != PublishPaneView.Publish || viewpoints == null)
                return;

            // Only checked leaf viewpoints pull their ancestors in. A checked group on its own
            // does not mark its parents.
            var onlyCheckedViewpoints = viewpoints.Where(vp => vp.IsChecked && !vp.IsGroup);

            foreach (var viewpoint in onlyCheckedViewpoints)
            {
                // UpdateParent changes the items inside the incoming array, so the ancestors
                // copied in below are the same objects that were passed in, now checked and
                // visible.
                UpdateParent(viewpoints, viewpoint);
            }

            // The tree is replaced completely, keeping the incoming order and only the checked
            // items. Unchecked entries are dropped.
            Viewpoints.Clear();
            foreach (var viewpoint in viewpoints)
            {
                if (viewpoint.IsChecked)
                {
                    Viewpoints.Add(viewpoint);
                }
            }

            UpdateViewpointsToExport();
        }

        /// <summary>
        /// Removes the group and every item below it. This relies on children following their
        /// parents in Viewpoints, so nested groups are added to toBeDeleted before their own
        /// children are reached.
        /// </summary>
        private void DeleteGroup(ViewpointItemModel viewpoint)
        {
            // Example: for group G that holds group H, which holds viewpoint V, the scan adds H,
            // then V because H's Guid is already in toBeDeleted. This works only when H comes
            // before V in Viewpoints.
            List<ViewpointItemModel> viewpointItemModels = new List<ViewpointItemModel> { viewpoint };
            List<Guid> toBeDeleted = new List<Guid> { viewpoint.Guid };
            foreach (var item in Viewpoints)
            {
                if (toBeDeleted.Contains(item.ParentGuid))
                {
                    if (item.IsGroup)
                    {
                        toBeDeleted.Add(item.Guid);
                    }
                    viewpointItemModels.Add(item);
                }
            }

            viewpointItemModels.Add(viewpoint);

            // Removal happens only after the scan has finished, so Viewpoints is not changed while
            // the foreach above enumerates it.
            foreach (var item in viewpointItemModels)
            {
                Viewpoints.Remove(item);
            }
        }

        /// <summary>
        /// After a deletion, walks up removing each ancestor that no longer has children.
        /// </summary>
        private void DeleteParentIfNoPeers(Guid parentGuid)
        {
            // Example: deleting the only viewpoint in folder F leaves no item whose ParentGuid is
            // F. F is removed, and then F's own parent is checked the same way.
            var viewpointsWithPeers = Viewpoints.Where(vp => vp.ParentGuid == parentGuid).ToList();

            // The walk stops at the first ancestor that still has a child, or when no listed item
            // carries the parent Guid.
            if (viewpointsWithPeers.Count == 0)
            {
                var potentialParentItem = Viewpoints.FirstOrDefault(vp => vp.Guid == parentGuid);
                if (potentialParentItem != null)
                {
                    parentGuid = potentialParentItem.ParentGuid;
                    Viewpoints.Remove(potentialParentItem);
                    DeleteParentIfNoPeers(parentGuid);
                }
            }
        }

        /// <summary>
        /// Climbs recursively through the array and checks and shows each ancestor it finds. It
        /// stops when a parent is not in the array or the parent found sits at the top level.
        /// </summary>
        private void UpdateParent(ViewpointItemModel[] viewpoints, ViewpointItemModel viewpoint)
        {
            var parent = Array.Find(viewpoints, i => i.Guid == viewpoint.ParentGuid);
            if (parent != null)
            {
                parent.IsChecked = true;
                parent.IsVisible = true;
                if (parent.ParentGuid != Guid.Empty)
                {
                    UpdateParent(viewpoints, parent);
                }
            }
        }

        /// <summary>
        /// Each view change restarts the timer, so the snapshot is taken only once changes pause.
        /// </summary>
        private void OnViewpointChanged(object sender, EventArgs e)
        {
            // The spinner signals that a new snapshot is pending. DebounceComplete hides it again
            // after the snapshot is written.
            ShowSpinner = true;
            // Stop followed by Start restarts the full interval. For example, with an 800 ms
            // interval, changes arriving 300 ms apart keep putting off the snapshot until 800 ms
            // pass with no change.
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        /// <summary>
        /// The button text acts as the state. Add or Edit starts capture mode, with a new temp
        /// snapshot and live refresh on view changes. Save stops the refresh and posts the home
        /// viewpoint. Any other text just leaves capture mode.
        /// </summary>
        private void UpdateHomeViewpointButton()
        {
            if (HomeViewpointButtonText == Resources.Add || HomeViewpointButtonText == Resources.Edit)
            {
                // Each capture writes to a new temp file. Assigning the path also runs validation
                // through the property setter.
                HomeViewpointSnapshotPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                TakeSnapshot();
                ShowInstructions = true;
                ShowHomeViewpoint = true;
                // From here on, both current-view changes and ended transactions reach
                // OnViewpointChanged, until HandleSnapshotEvents(false) is called.
                HandleSnapshotEvents(true);
                // While the text is Save, ValidateFields keeps publishing disabled, because only
                // the Edit text counts as a saved home viewpoint.
                HomeViewpointButtonText = Resources.Save;
            }
            else if (HomeViewpointButtonText == Resources.Save)
            {
                // Live refresh is switched off before the camera is read and the snapshot is
                // uploaded.
                HandleSnapshotEvents(false);
                ShowInstructions = false;
                ShowSpinner = true;
                // The button stays disabled until OnPostBimViewpoint or a failure handler enables
                // it again. A disabled button also stops ViewChangePublishPane from abandoning the
                // save.
                HomeViewpointButtonEnabled = false;

                // The camera is read from a copy of the current viewpoint. The second argument is
                // true here, while PublishViewpoints passes false for saved viewpoints.
                var camera = CameraConverter.ToBcfCamera(
                    Application.ActiveDocument.CurrentViewpoint.CreateCopy().GetCamera(), true);
                var redlines = Application.ActiveDocument.ActiveView.GetRedlines();
                // newHome names both the local download and the uploaded object, so every save
                // gets a file name of its own.
                Guid newHome = Guid.NewGuid();

                // Only the camera, the redlines and the file Id are set here. The snapshot UUID is
                // added in OnViewpointSnapshotUpload just before the viewpoint is posted.
                _homeViewpoint = new BimViewpoint
                {
                    CameraData = camera,
                    RedlinesData = redlines,
                    BimFileId = lazyLoader.BimFile.Id
                };

                // A missing local file means the path is the URL of a previously saved home
                // snapshot, set in OnPostBimViewpoint. It is downloaded, with the bearer token when
                // it is on the API host, so it can be uploaded again under a new name.
                if (!File.Exists(HomeViewpointSnapshotPath))
                {
                    var token = OAuthHelper.Instance.AccessToken;

                    var tempFile = Path.Combine(Path.GetTempPath(), newHome + ".png");
                    using (WebClient client = new WebClient())
                    {
                        if (OAuthHelper.SendsTokenTo(HomeViewpointSnapshotPath))
                        {
                            client.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + token);
                        }
                        try
                        {
                            client.DownloadFile(HomeViewpointSnapshotPath, tempFile);
                        }
                        catch (WebException)
                        {
                            // A failed download shows the home viewpoint error and sets the button
                            // back to Add, so the user can capture again. Nothing is uploaded and
                            // validation is skipped.
                            PubSub.Instance.Publish(Notification.MessageAddPublish, _homeViewpointError);
                            HomeViewpointButtonText = Resources.Add;
                            HomeViewpointButtonEnabled = true;
                            ShowSpinner = false;
                            return;
                        }
                    }

                    // From here on, the downloaded temp copy is what gets uploaded, in place of
                    // the remote address.
                    HomeViewpointSnapshotPath = tempFile;
                }

                // A successful upload continues in OnViewpointSnapshotUpload, which posts the
                // viewpoint. A failure goes to OnUploadHomeFail.
                S3Mediator s3Mediator = new S3Mediator();
                s3Mediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, HomeViewpointSnapshotPath, "image/png",
                    newHome + ".png", OnViewpointSnapshotUpload, OnUploadHomeFail);
            }
            else
            {
                HandleSnapshotEvents(false);
                HomeViewpointButtonText = Resources.Edit;
            }

            // Runs after every branch except a failed download, which returns early, so the
            // publish button reflects the new button text.
            ValidateFields();
        }

        private void OnUploadHomeFail(string failedPath, string s)
        {
            // The size test only adds a log line. The alert and the reset to Add that follow
            // happen whatever the file size.
            if (new FileInfo(failedPath).Length == 0)
            {
                _logger.Information("Home snapshot was zero bytes");
            }

            PubSub.Instance.Publish(Notification.MessageAddPublish, _homeViewpointError);
            HomeViewpointButtonText = Resources.Add;
            HomeViewpointButtonEnabled = true;
            ShowSpinner = false;
        }

        /// <summary>
        /// A failure on any PWF part only logs a warning and completes the publish, because the
        /// revision has already been created. Any other upload failure raises error 75. FileNames
        /// is null only before the first Publish, for example during a home snapshot upload.
        /// </summary>
        private void OnUploadFail(string failedPath, string s)
        {
            // Example: a failed upload of the .mesh file matches FileNames[PwfMesh] and ends the
            // publish as complete. A failed .pmf.lzma upload matches nothing here and publishes
            // error 75.
            if (FileNames != null && (failedPath.Equals(FileNames[FileName.PwfCell]) || failedPath.Equals(FileNames[FileName.PwfMesh])
                || failedPath.Equals(FileNames[FileName.PwfMeshNode]) || failedPath.Equals(FileNames[FileName.PwfNode])))
            {
                _logger.Error("Warning - PWF uploading failed", null);
                try
                {
                    // Throwing gives the exception a stack trace before it is caught and passed to
                    // BugsnagHelper.Warning.
                    throw new Exception($"PWF upload failed");
                }
                catch (Exception exception)
                {
                    BugsnagHelper.Warning(exception);
                }
                PublishComplete();
                return;
            }

            PubSub.Instance.Publish(Notification.PublishError, 75);
        }

        private void TakeSnapshot()
        {
            // The property change is raised by hand, because the path string stays the same while
            // the file at that path is rewritten. The image binding would otherwise keep the old
            // picture.
            NavisworksViews.TakeSnapshot(HomeViewpointSnapshotPath);
            NotifyPropertyChanged(nameof(HomeViewpointSnapshotPath));
        }

        private void DebounceComplete(object sender, EventArgs e)
        {
            // Runs on the dispatcher thread once an interval passes with no further change.
            // Stopping the timer keeps it from firing again until the next change restarts it.
            TakeSnapshot();
            _debounceTimer.Stop();
            ShowSpinner = false;
        }

        private void OnAddSheetsClick()
        {
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.AddSheet);
            PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.AddSheet,
                NavigatingFrom = PublishPaneView.Publish
            });
        }

        private void OnCancelClick()
        {
            // The form and the publish state are cleared before switching to Models, so the
            // Publish view is empty the next time it is opened.
            ResetUi();
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Models);
        }

        /// <summary>
        /// Runs only in the Publish view. A name that matches an existing model, compared trimmed
        /// and case-insensitively, blocks publishing before the other checks. Publishing also
        /// requires a title, a status, at least one plan, no more than 200 viewpoints and a saved
        /// home viewpoint, shown by the Edit text.
        /// </summary>
        private void ValidateFields()
        {
            if (_currentView != PublishPaneView.Publish)
            {
                return;
            }

            // Adding needs a count below Helpers.Constants.MaxViewpoints, while publishing is
            // blocked only above it. A selection of exactly the limit can therefore be published
            // but not added to.
            AddViewpointsButtonEnabled = _viewpointsToExport.Count < Helpers.Constants.MaxViewpoints;

            // The alert is removed first and added again only on a match, so it goes away as soon
            // as the title no longer clashes.
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _modelNameAlreadyInUse);
            foreach (var model in lazyLoader.BimModels)
            {
                // Example: an existing model titled "Level 2 " matches the typed "level 2",
                // because both are trimmed and compared ignoring case.
                if (model.Title.Trim().Equals(Title.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    PubSub.Instance.Publish(Notification.MessageAddPublish, _modelNameAlreadyInUse);
                    PublishButtonEnabled = false;
                    return;
                }
            }

            // Because the setter trims leading spaces, a title of spaces only is stored as empty
            // and fails this check.
            if (string.IsNullOrEmpty(_title))
            {
                PublishButtonEnabled = false;
                return;
            }

            if (Status == null || Plans.Count == 0 || _viewpointsToExport.Count > Helpers.Constants.MaxViewpoints)
            {
                PublishButtonEnabled = false;
                return;
            }

            if (HomeViewpointSnapshotPath == null || HomeViewpointButtonText != Resources.Edit)
            {
                PublishButtonEnabled = false;
                return;
            }

            PublishButtonEnabled = true;
        }

        /// <summary>
        /// Failures are ignored. On success, the first plan with the Id is removed and the loop
        /// stops.
        /// </summary>
        public void OnDeleteBimPlan(long bimPlanId, bool success)
        {
            if (!success)
            {
                return;
            }

            for (var i = 0; i < Plans.Count; i++)
            {
                if (Plans[i].Id == bimPlanId)
                {
                    Plans.Remove(Plans[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// A new model is created first. An existing one skips straight to the same continuation
        /// with success.
        /// </summary>
        private void OnPublishModelClick()
        {
            // Every click marks the publish as a new model. Only PublishVersion clears this flag,
            // and it calls OnPostBimModel directly instead of going through this handler.
            PublishButtonLoading = true;
            _isPublishingNewModel = true;
            if (CurrentBimModel == null)
            {
                var bimModelsMediator = new BimModelsMediator();
                // The fully trimmed title is posted. The server reply comes back through
                // OnPostBimModel.
                bimModelsMediator.PostBimModel(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, Title.Trim());
            }
            else
            {
                OnPostBimModel(CurrentBimModel, true);
            }
        }

        public void OnPostBimModel(BimModel bimModel, bool success)
        {
            // Receives both the reply to a model POST and the direct calls made for an existing
            // model. The pane switches to PublishProcess first, so the later callbacks that check
            // _currentView are accepted.
            PublishButtonLoading = false;
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.PublishProcess);
            PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.PublishProcess,
                NavigatingFrom = _isPublishingNewModel ? PublishPaneView.UploadFile : PublishPaneView.PublishVersionOrEdit
            });

            if (!success)
            {
                // A failed model POST ends the chain with error 70 after the view has already
                // switched to the process pane.
                PubSub.Instance.Publish(Notification.PublishError, 70);
                return;
            }

            CurrentBimModel = bimModel;
            PubSub.Instance.Publish(Notification.PublishStart);

            // Folders and viewpoints are posted before the geometry export, so the revision can
            // link them later.
            if (_viewpointsToExport.Count > 0)
            {
                PublishViewFolders();
            }
            else
            {
                StartPublishOrFileUpload();
            }
        }

        private void NavigateToUploadFile()
        {
            // The boundaries are read from the current clip planes, so the upload view receives
            // the section box as it is when the handoff happens.
            Dictionary<BoundaryName, Boundary> boundaries = GetBoundaries();

            var createViewNavigationParameter = new CreateViewNavigationParameter
            {
                BimModel = _currentBimModel,
                HomeViewpoint = _homeViewpoint,
                IsPublishingNewModel = _isPublishingNewModel,
                MinBoundary = boundaries[BoundaryName.MinRevisionBoundary],
                MaxBoundary = boundaries[BoundaryName.MaxRevisionBoundary],
                Rotation = boundaries[BoundaryName.Rotation],
                Status = Status
            };

            createViewNavigationParameter.Plans.AddRange(Plans);

            foreach (var bimViewpoint in _bimViewpoints)
            {
                // Each posted viewpoint is passed on as a new list item built from its server Id
                // and Name.
                createViewNavigationParameter.Viewpoints.Add(new ViewpointItemModel(bimViewpoint.Id, bimViewpoint.Name, false, 0, Guid.Empty));
            }

            // Each PubSub.Publish call receives an array of the types meant to receive it: the
            // navigation data names UploadFileViewModel, and the pane change names three view
            // models.
            PubSub.Instance.Publish(Notification.ModelViewChange, new[] { typeof(UploadFileViewModel) }, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.UploadFile,
                NavigatingFrom = _isPublishingNewModel ? PublishPaneView.UploadFile : PublishPaneView.PublishVersionOrEdit,
                Parameter = createViewNavigationParameter
            });
            PubSub.Instance.Publish(Notification.ViewChangePublishPane,
                new[] { typeof(PublishMainViewModel), typeof(PublishProcessViewModel), typeof(UploadFileViewModel) },
                PublishPaneView.UploadFile);
        }

        /// <summary>
        /// A non-local publish hands off to the upload view with the collected data. Only a local
        /// publish exports here.
        /// </summary>
        private void StartPublishOrFileUpload()
        {
            if (!IsLocalPublish)
            {
                NavigateToUploadFile();
                return;
            }

            StartPublish();
        }

        private void PublishViewFolders()
        {
            // Repeats the caller's test. OnPostBimModel only calls this method when there are
            // viewpoints to export.
            if (_viewpointsToExport.Count > 0)
            {
                PubSub.Instance.Publish(Notification.MessageAddPublish, _uploading);
            }

            // Each distinct folder path is sent once, joined by a unit separator from root to leaf.
            // Duplicate paths from viewpoints that share a folder collapse in the set.
            var viewFolderHierarchies = new HashSet<string>();
            var viewpointFolderHierarchy = new List<ViewpointItemModel>();

            foreach (var viewpoint in _viewpointsToExport)
            {
                viewpointFolderHierarchy.Clear();

                // The helper fills the list starting from the viewpoint and moving upward.
                // Reversing it gives the root-first order needed for the joined path.
                SavedViewpoints.BuildSavedViewpointFolderHierarchy(viewpoint, viewpointFolderHierarchy);

                if (viewpointFolderHierarchy.Count > 0)
                {
                    viewpointFolderHierarchy.Reverse();
                    string[] hierarchy = viewpointFolderHierarchy.Select(vp => vp.Title).ToArray();
                    // Example: a viewpoint in folder B inside folder A gives A, separator, B.
                    // Split later turns this back into the array A, B.
                    string hierarchyString = string.Join("\u001F", hierarchy);

                    if (!viewFolderHierarchies.Contains(hierarchyString))
                    {
                        viewFolderHierarchies.Add(hierarchyString);
                    }
                }
            }

            if (viewFolderHierarchies.Count > 0)
            {
                int counter = 0;
                // Each path in the set becomes one root-to-leaf array, in the order the set
                // enumerates them.
                string[][] viewFolderHierarchiesArray = new string[viewFolderHierarchies.Count][];

                foreach (var foldersString in viewFolderHierarchies)
                {
                    viewFolderHierarchiesArray[counter++] = foldersString.Split('\u001F');
                }

                var bimViewFoldersMediator = new BimViewFoldersMediator();
                // The server reply arrives in OnPostNestedBimViewFolders. When no viewpoint sits
                // in a folder, the else branch below posts the viewpoints directly.
                bimViewFoldersMediator.PostNestedBimViewFolders(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId,
                    viewFolderHierarchiesArray, lazyLoader.BimFile.Id);
            }
            else
            {
                PublishViewpoints();
            }
        }

        public void OnPostNestedBimViewFolders(BimViewFolder[] bimViewFolders, bool success)
        {
            if (_currentView != PublishPaneView.PublishProcess)
            {
                return;
            }

            _logger.Information(string.Format($"{nameof(OnPostNestedBimViewFolders)} folder count {bimViewFolders?.Length} success {success}"));

            if (success)
            {
                // If the server created any folder the local cache lacks, the cache is reloaded.
                // OnGetBimViewFolders then continues with PublishViewpoints. Otherwise the publish
                // continues immediately.
                bool newFolderCreated = IsNewFolderCreated(bimViewFolders);
                if (newFolderCreated)
                {
                    lazyLoader.ClearBimViewFolders();
                    lazyLoader.LazyLoadBimViewFolders();
                }
                else
                {
                    PublishViewpoints();
                }
            }
            else
            {
                // On failure the uploading alert is removed and error 81 ends the chain. The same
                // happens in OnGetBimViewFolders.
                PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploading);
                PubSub.Instance.Publish(Notification.PublishError, 81);
            }
        }

        public void OnGetBimViewFolders(BimViewFolder[] bimViewFolders, bool success)
        {
            if (_currentView != PublishPaneView.PublishProcess)
            {
                return;
            }

            if (success)
            {
                // The reloaded folders replace _folders. IsViewpointChildOfFolder and
                // GetViewpointContainingFolder then use them instead of the cache.
                _folders.Clear();
                _folders.AddRange(bimViewFolders);
                PublishViewpoints();
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploading);
                PubSub.Instance.Publish(Notification.PublishError, 81);
            }
        }

        private void PublishViewpoints()
        {
            // Both collections are cleared at the start, so only this run's viewpoints are posted
            // and later linked.
            _bimViewpoints.Clear();
            _bimViewpointsForUpload.Clear();

            if (_viewpointsToExport.Count > 0)
            {
                _logger.Information($"Exporting {_viewpointsToExport.Count} snapshots");

                // The current view is saved through COM before each saved viewpoint is activated
                // for its snapshot. It is restored at the end of the loop, and the temporary saved
                // view is then deleted.
                var savedViewpoint = SavedViewpoints.CreateSavedViewViaCOM();

                foreach (ViewpointItemModel viewpoint in _viewpointsToExport)
                {
                    // Activating the saved viewpoint changes the view, so the snapshot, redlines
                    // and clip planes read next all belong to this viewpoint.
                    Application.ActiveDocument.SavedViewpoints.CurrentSavedViewpoint = viewpoint.Item;
                    // The temp file is named after the tree item's Guid, giving one file per
                    // viewpoint and a key that OnUploadPaths can match.
                    string snapshotPath = Path.Combine(Path.GetTempPath(), $"{viewpoint.Guid}.png");
                    NavisworksViews.TakeSnapshot(snapshotPath);
                    // The camera comes from the saved viewpoint itself, not from the live view,
                    // and false is passed here, unlike the home viewpoint capture.
                    var camera = CameraConverter.ToBcfCamera(((SavedViewpoint)viewpoint.Item).Viewpoint.GetCamera(), false);
                    var redlines = Application.ActiveDocument.ActiveView.GetRedlines();
                    var sections = NavisworksViews.GetClipPlanesJson(true);
                    var name = viewpoint.Item.DisplayName;

                    var newViewpoint = new BimViewpoint
                    {
                        SectionsData = sections,
                        CameraData = camera,
                        RedlinesData = redlines,
                        BimFileId = lazyLoader.BimFile.Id,
                        Name = name
                    };

                    // A folder Id is set only when the parent tree item can be matched to a server
                    // folder. Otherwise the viewpoint is posted without one.
                    if (IsViewpointChildOfFolder(viewpoint, out var folderId))
                    {
                        newViewpoint.ViewFolderId = folderId;
                    }

                    // The snapshot path, built from the viewpoint Guid, is the key that ties the
                    // uploaded UUID back to its viewpoint in OnUploadPaths. A repeated Guid would
                    // make Add throw.
                    _bimViewpointsForUpload.Add(snapshotPath, newViewpoint);
                }
                // Restoring and deleting happen after the whole loop, so the user's original view
                // returns once every snapshot has been taken.
                SavedViewpoints.SetSavedViewViaCOM(savedViewpoint);
                SavedViewpoints.DeleteLastSavedViewViaCOM();
                S3Mediator s3Mediator = new S3Mediator();
                // All snapshot paths go up in one call, and the map of paths to UUIDs comes back
                // in OnUploadPaths. The type array is passed along with the call.
                s3Mediator.UploadPaths(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimViewpointsForUpload.Keys.ToArray(),
                    new[] { GetType() });
            }
            else
            {
                StartPublishOrFileUpload();
            }
        }

        public void OnUploadPaths(Dictionary<string, string> uuids, bool success)
        {
            // A reply is ignored outside the process view, or when this publish exported no
            // viewpoints.
            if (_currentView != PublishPaneView.PublishProcess || _viewpointsToExport.Count == 0)
            {
                return;
            }

            _logger.Information(string.Format($"{nameof(OnUploadPaths)} count {uuids.Count} success - {success}"));

            if (success)
            {
                foreach (var uploadedItem in uuids)
                {
                    // Returned paths that are not in the dictionary are skipped. An entry with no
                    // returned path gets no SnapshotUuid here before it is posted.
                    if (_bimViewpointsForUpload.ContainsKey(uploadedItem.Key))
                    {
                        _bimViewpointsForUpload[uploadedItem.Key].SnapshotUuid = uploadedItem.Value;
                    }
                }
                BatchPostBimViewpoints();
            }
            else
            {
                PubSub.Instance.Publish(Notification.PublishError, 81);
                PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploading);
            }
        }

        private void BatchPostBimViewpoints()
        {
            // Example: 250 pending viewpoints are sent as 100, 100 and 50. Each reply arrives in
            // OnPostBimViewpoints, which sends the next batch.
            List<BimViewpoint> bimViewpoints = new List<BimViewpoint>();

            // Takes at most 100 viewpoints per POST. ToList copies the batch before entries are
            // removed, so the dictionary is not modified while it is being enumerated.
            _bimViewpointsForUpload.Take(100).ToList()
                .ForEach(bimViewpoint =>
                {
                    bimViewpoints.Add(bimViewpoint.Value);
                    _bimViewpointsForUpload.Remove(bimViewpoint.Key);
                });

            BimViewpointsMediator bimViewpointsMediator = new BimViewpointsMediator();
            bimViewpointsMediator.PostBimViewpoints(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, bimViewpoints.ToArray());
        }

        public void OnPostBimViewpoints(BimViewpoint[] bimViewpoints, bool success)
        {
            if (_currentView != PublishPaneView.PublishProcess)
            {
                return;
            }

            _logger.Information(string.Format($"{nameof(OnPostBimViewpoints)} BimViewpoint count {bimViewpoints?.Length} success - {success}"));

            // Further batches follow while entries remain. The final successful batch is added in
            // the else branch before the publish moves on, so every posted viewpoint ends up in
            // _bimViewpoints.
            if (success && _bimViewpointsForUpload.Count > 0)
            {
                // Each successful intermediate batch is kept before the next one is sent, so later
                // links cover all of them.
                _bimViewpoints.AddRange(bimViewpoints);
                BatchPostBimViewpoints();
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploading);
                if (success)
                {
                    _bimViewpoints.AddRange(bimViewpoints);
                    StartPublishOrFileUpload();
                }
                else
                {
                    // A failed batch ends the chain with error 81. Batches that succeeded earlier
                    // stay in _bimViewpoints.
                    PubSub.Instance.Publish(Notification.PublishError, 81);
                }
            }
        }

        private bool IsViewpointChildOfFolder(ViewpointItemModel viewpoint, out long? folderId)
        {
            // folderId stays null whenever the method returns false, including for top-level
            // viewpoints.
            folderId = null;
            if (viewpoint.ParentGuid == Guid.Empty)
            {
                return false;
            }

            // The parent is looked up in the tree shown to the user, and its title is then matched
            // against server folder names.
            var viewpointParent = Viewpoints.FirstOrDefault(vp => vp.Guid == viewpoint.ParentGuid);
            if (viewpointParent != null)
            {
                string title = viewpointParent.Title.Trim();

                // Prefer the freshly reloaded folders in _folders, and fall back to the cached
                // list when none were loaded.
                var folderNameMatches = _folders.Count > 0
                    ? _folders.Where(vf => vf.Name == title).ToList()
                    : lazyLoader.BimViewFolders.Where(vf => vf.Name == title).ToList();

                // A unique name match is taken directly. When several folders share a name, the
                // ancestor chain decides, by comparing titles up to a root on both sides.
                if (folderNameMatches.Count == 1)
                {
                    folderId = folderNameMatches[0].Id;
                    return true;
                }

                // When no folder has the name, the loop does nothing and the method returns false.
                foreach (var folderNameMatch in folderNameMatches)
                {
                    var foundFolder = GetViewpointContainingFolder(folderNameMatch, viewpointParent);
                    if (foundFolder != null)
                    {
                        folderId = folderNameMatch.Id;
                        return true;
                    }
                }
            }

            return false;
        }

        private BimViewFolder GetViewpointContainingFolder(BimViewFolder bimViewFolder, ViewpointItemModel viewpoint)
        {
            // Recursion stops only when the viewpoint and the folder are both at the root. A
            // mismatch in depth or title returns null.
            if (viewpoint.ParentGuid == Guid.Empty && bimViewFolder.ParentId == 0)
            {
                return bimViewFolder;
            }

            // Example: tree A > B against folders A (Id 1, root) and B (Id 2, parent 1). B matches
            // B, then A matches A at the root, and the result that is not null lets the caller
            // take folder 2.
            var parentViewpoint = Viewpoints.FirstOrDefault(i => i.Guid == viewpoint.ParentGuid);
            var parentFolder = _folders.Count > 0
                ? _folders.Find(i => i.Id == bimViewFolder.ParentId)
                : lazyLoader.BimViewFolders.FirstOrDefault(i => i.Id == bimViewFolder.ParentId);

            // Titles are compared exactly here, while the first lookup in IsViewpointChildOfFolder
            // trims the tree title.
            if (parentViewpoint != null && parentFolder != null && parentViewpoint.Title == parentFolder.Name)
            {
                return GetViewpointContainingFolder(parentFolder, parentViewpoint);
            }

            return null;
        }

        private void UpdateViewpointsToExport()
        {
            // Groups and items flagged deleted are left out, so the viewpoint limit and the
            // snapshot export count only real viewpoints.
            _viewpointsToExport = Viewpoints.Where(vp => !vp.IsGroup && !vp.IsDeleted).ToList();
            ValidateFields();
        }

        private async void StartPublish()
        {
            // The start time is taken before the analytics call, so the reported processing time
            // includes that call and the 200 ms delay.
            _starTime = DateTime.Now;
            // The method is async void, so StartPublishOrFileUpload returns at this await. Publish
            // is scheduled only after the tracking call completes.
            await _analyticsHelper.TrackEventAsync(
                    lazyLoader.BimFile.CompanyId,
                    AnalyticKeys.Publish.StartedKey,
                    new Dictionary<string, object>
                    {
                        {"is_local", IsLocalPublish},
                        {"is_new_model", _isPublishingNewModel}
                    }
                );

            // The one-shot WinForms timer runs Publish 200 ms later on the UI message loop, after
            // the awaited analytics call. The tick handler stops the timer so Publish runs only
            // once.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                (s as Timer)?.Stop();
                Publish();
            };
            timer.Start();
        }

        public void Publish()
        {
            // BeginProgress is called before the try block, so _progress is already set for
            // PublishProgress and for EndProgress on any later error or cancel.
            _progress = Application.BeginProgress();
            PublishProgress(MinimumProgress);

            try
            {
                Dictionary<BoundaryName, Boundary> boundaries = GetBoundaries();

                // The file names depend only on the document's source Guid. They are set before
                // the export, so the exporters, the uploads, OnUploadFail and the cleanup all use
                // the same paths.
                SetFileNames();
                _cancellationToken = new CancellationTokenSource();

                // The export bounds are null only when RespectSectionsAndHidden is false, and then
                // the exporter without bounds is used.
                if (boundaries[BoundaryName.MinExportBoundary] != null && boundaries[BoundaryName.MaxExportBoundary] != null)
                {
                    ExportPmf exportPmf = new ExportPmf(FileNames[FileName.Pmf],
                        FileNames[FileName.Sqlite],
                        boundaries[BoundaryName.MinExportBoundary].X, boundaries[BoundaryName.MinExportBoundary].Y,
                        boundaries[BoundaryName.MinExportBoundary].Z, boundaries[BoundaryName.MaxExportBoundary].X,
                        boundaries[BoundaryName.MaxExportBoundary].Y, boundaries[BoundaryName.MaxExportBoundary].Z);
                    exportPmf.Start(_cancellationToken.Token);
                }
                else
                {
                    ExportPmf exportPmf = new ExportPmf(FileNames[FileName.Pmf], FileNames[FileName.Sqlite]);
                    exportPmf.Start(_cancellationToken.Token);
                }

                // Cancellation is checked between each long step. HandleError rolls back a model
                // that has no revisions yet.
                if (_cancellationToken.IsCancellationRequested)
                {
                    HandleError("Cancellation Requested.", 83);
                    return;
                }

                // The export has to leave a PMF file at the expected path. A missing file is
                // reported as error 71.
                if (!File.Exists(FileNames[FileName.Pmf]))
                {
                    HandleError("Error - publish failed; PMF file does not exist.", 71);
                    return;
                }

                if (_cancellationToken.IsCancellationRequested)
                {
                    HandleError("Cancellation Requested.", 83);
                    return;
                }

                // Both files are compressed before any upload starts. If either compression fails,
                // nothing is uploaded.
                bool compressionComplete = Compress(FileNames[FileName.Pmf], FileNames[FileName.CompressedPmf]);
                // Progress is set to 0.97 after the PMF compression and to 0.98 after the SQLite
                // one. The final 1.0 is left to PublishComplete.
                PublishProgress(0.97);

                // A false result ends this method through HandleError, so neither file is
                // uploaded.
                if (!compressionComplete)
                {
                    HandleError("PMF compression unsuccessful.", 74);
                    return;
                }

                if (_cancellationToken.IsCancellationRequested)
                {
                    HandleError("Cancellation Requested.", 83);
                    return;
                }

                bool sqlCompressionComplete = Compress(FileNames[FileName.Sqlite], FileNames[FileName.CompressedSqlite]);
                PublishProgress(0.98);

                if (!sqlCompressionComplete)
                {
                    HandleError("Sqlite compression unsuccessful.", 74);
                    return;
                }

                if (_cancellationToken.IsCancellationRequested)
                {
                    HandleError("Cancellation Requested.", 83);
                    return;
                }

                // Empty arguments start the serial upload chain, which begins with the compressed
                // PMF.
                OnUploadPMFNext(string.Empty, string.Empty);
            }
            catch (Exception e)
            {
                // Any exception from the export or the compression is logged with error 72, and
                // the model is rolled back.
                HandleError("Error during publish:", 72, e);
            }
        }

        private void HandleError(string errorMessage, int errorCode, Exception e = null)
        {
            // Every error is logged, announced with PubSub under its code, and then passed to
            // RollBack.
            _logger.Error(errorMessage, e);
            PubSub.Instance.Publish(Notification.PublishError, errorCode);
            RollBack();
        }

        private void ProcessPWF(Dictionary<FileName, string> filenames, Dictionary<BoundaryName, Boundary> boundaries)
        {
            try
            {
                var exportPwf = new ExportPwf();
                if (boundaries[BoundaryName.MinExportBoundary] != null && boundaries[BoundaryName.MaxExportBoundary] != null)
                {
                    // The PWF exporter takes its bounds in feet, unlike ExportPmf above. The same
                    // conversion factor as the revision boundaries is applied here.
                    double scaleFactor =
                        UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Feet);

                    exportPwf.Start(filenames[FileName.Pmf], filenames[FileName.PwfNode], filenames[FileName.PwfMeshNode], filenames[FileName.PwfMesh], filenames[FileName.PwfCell],
                        boundaries[BoundaryName.MinExportBoundary].X * scaleFactor, boundaries[BoundaryName.MinExportBoundary].Y * scaleFactor,
                        boundaries[BoundaryName.MinExportBoundary].Z * scaleFactor, boundaries[BoundaryName.MaxExportBoundary].X * scaleFactor,
                        boundaries[BoundaryName.MaxExportBoundary].Y* scaleFactor, boundaries[BoundaryName.MaxExportBoundary].Z * scaleFactor);
                }
                else
                {
                    // Without export boundaries, all-zero bounds are passed.
                    exportPwf.Start(filenames[FileName.Pmf], filenames[FileName.PwfNode], filenames[FileName.PwfMeshNode], filenames[FileName.PwfMesh], filenames[FileName.PwfCell],
                        0, 0, 0, 0, 0, 0);
                }
                // Empty arguments start the PWF upload chain, which begins with the cell file.
                OnUploadPWFNext(string.Empty, string.Empty);
            }
            catch (Exception e)
            {
                // An exporter failure still completes the publish, because the revision and its
                // links already exist at this point.
                _logger.Error("Warning - publish PWF failed", e);
                BugsnagHelper.Warning(e);
                PublishComplete();
            }
        }

        private bool Compress(string sourceFilename, string targetFilename)
        {
            _logger.Verbose($"Starting compression: {sourceFilename} to {targetFilename}");

            try
            {
                FileInfo fileInfo = new FileInfo(sourceFilename);
                FileInfo targetFileInfo = new FileInfo(targetFilename);

                using (var input = fileInfo.OpenRead())
                {
                    using (var output = targetFileInfo.Create())
                    {
                        // Any exception here is reported as error 74 and returns false. Publish
                        // then stops its own chain when it sees false.
                        Encoder encoder = new Encoder();

                        encoder.WriteCoderProperties(output);
                        // The LZMA stream layout is the encoder's property bytes, then the
                        // uncompressed length as 8 bytes in little-endian order, then the
                        // compressed data. A reader needs that length to know where output ends,
                        // so the order of these writes must not change.
                        output.Write(BitConverter.GetBytes(input.Length), 0, 8);

                        // -1 as the output size lets the encoder run until the whole input length
                        // given before it is consumed; no progress callback is used.
                        encoder.Code(input, output, input.Length, -1, null);
                        // Flush and Close run inside the using block, so the compressed file is
                        // fully written when Compress returns true.
                        output.Flush();
                        output.Close();
                    }
                }
            }
            catch (Exception e)
            {
                PubSub.Instance.Publish(Notification.PublishError, 74);
                _logger.Error("Error during compression:", e);
                return false;
            }

            _logger.Verbose("Compression complete.");

            return true;
        }

        /// <summary>
        /// Serial upload chain. An empty path starts it with the PMF. The completed PMF triggers
        /// the SQLite upload, and the completed SQLite triggers the revision POST. The upload UUIDs
        /// are captured in that order, so CreateRevision must come last.
        /// </summary>
        private void OnUploadPMFNext(string completedPath, string completedUuid)
        {
            // The initial call from Publish passes string.Empty, which starts the PMF upload.
            // Every later call carries the completed path of one of the compressed files.
            if (completedPath == string.Empty)
            {
                UploadPmf();
            }
            else if (completedPath.Equals(FileNames[FileName.CompressedPmf]))
            {
                _s3PmfUuid = completedUuid;
                UploadSql();
            }
            else if (completedPath.Equals(FileNames[FileName.CompressedSqlite]))
            {
                _s3SqlUuid = completedUuid;
                CreateRevision();
            }
            else
            {
                // A path that matches neither compressed file is only logged at debug level, and
                // no further upload starts.
                _logger.Debug($"Unknown args passed to serial upload flow:\nPath: {completedPath}\nUUID: {completedUuid}");
            }
        }

        /// <summary>
        /// Second serial chain, run only after the home viewpoint is linked to the revision. The
        /// order is cell, mesh, node, meshnode, then the bundle POST. An unrecognised path ends the
        /// publish so the flow cannot stall.
        /// </summary>
        private void OnUploadPWFNext(string completedPath, string completedUuid)
        {
            if (completedPath == string.Empty)
            {
                UploadPwfCell();
            }
            else if (completedPath.Equals(FileNames[FileName.PwfCell]))
            {
                _s3CellUuid = completedUuid;
                UploadPwfMesh();
            }
            else if (completedPath.Equals(FileNames[FileName.PwfMesh]))
            {
                _s3MeshUuid = completedUuid;
                UploadPwfNode();
            }
            else if (completedPath.Equals(FileNames[FileName.PwfNode]))
            {
                _s3NodeUuid = completedUuid;
                UploadPwfMeshnode();
            }
            else if (completedPath.Equals(FileNames[FileName.PwfMeshNode]))
            {
                _s3MeshNodeUuid = completedUuid;
                CreatePWFBundle();
            }
            else
            {
                _logger.Debug($"Unknown args passed to serial upload flow:\nPath: {completedPath}\nUUID: {completedUuid}");
                PublishComplete();
            }
        }

        private void CreatePWFBundle()
        {
            // If any of the four PWF parts is missing, no bundle is posted and the publish
            // finishes as a success. The revision itself already exists at this point.
            if (_s3CellUuid.Equals(EmptyUuid) || _s3MeshNodeUuid.Equals(EmptyUuid) ||
                _s3MeshUuid.Equals(EmptyUuid) || _s3NodeUuid.Equals(EmptyUuid))
            {
                _logger.Error("Warning - PWF file does not exist", null);
                // Calling the success callback directly runs the same completion as a bundle that
                // was posted successfully.
                OnPostBimGeometryFileBundle(null, true);
                return;
            }

            // The bundle takes the revision Id, so _revision must already have been set by
            // OnPostBimModelRevision.
            var pwfBundle = new BimGeometryFileBundle
            {
                Id = _revision.Id,
                CellUploadUuid = _s3CellUuid,
                MeshNodeUploadUuid = _s3MeshNodeUuid,
                MeshUploadUuid = _s3MeshUuid,
                NodeUploadUuid = _s3NodeUuid
            };

            BimModelsMediator bimModelsMediator = new BimModelsMediator();
            // The server reply arrives in OnPostBimGeometryFileBundle, which completes the publish
            // whatever the result.
            bimModelsMediator.PostBimGeometryFileBundle(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, pwfBundle);
        }

        private void OnViewpointSnapshotUpload(string completedPath, string completedGuid)
        {
            // The upload UUID becomes the snapshot reference just before the home viewpoint is
            // posted. The result then arrives in OnPostBimViewpoint.
            _homeViewpoint.SnapshotUuid = completedGuid;
            var bimViewpointMediator = new BimViewpointsMediator();
            bimViewpointMediator.PostBimViewpoint(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _homeViewpoint, GetType());
        }

        private void UploadSql()
        {
            _logger.Verbose($"Starting upload to S3: {FileNames[FileName.CompressedSqlite]}");
            PubSub.Instance.Publish(Notification.PublishUpload);
            S3Mediator s3Mediator = new S3Mediator();
            // The file is uploaded under the document's file name with a .sql suffix. Success
            // continues in OnUploadPMFNext, and failure goes to OnUploadFail, which raises error
            // 75 for this file.
            s3Mediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, FileNames[FileName.CompressedSqlite], "application/sql",
                Path.GetFileName(Application.ActiveDocument.CurrentFileName) + ".sql", OnUploadPMFNext, OnUploadFail);
        }

        private void UploadPmf()
        {
            _logger.Verbose($"Starting upload to S3: {FileNames[FileName.CompressedPmf]}");
            PubSub.Instance.Publish(Notification.PublishUpload);
            S3Mediator s3Mediator = new S3Mediator();
            // The file is uploaded under the document's file name with a .pmf suffix. Its
            // completed path leads OnUploadPMFNext to start the SQLite upload.
            s3Mediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, FileNames[FileName.CompressedPmf], "application/vnd.pmf",
                Path.GetFileName(Application.ActiveDocument.CurrentFileName) + ".pmf", OnUploadPMFNext, OnUploadFail);
        }

        /// <summary>
        /// Progress is floored at 0.01. The progress bar is ended only when exactly 1.0 is passed,
        /// which only PublishComplete does.
        /// </summary>
        public void PublishProgress(double progress)
        {
            // Example: 0.0 is shown as 0.01, while 0.97 is shown unchanged.
            _progress.Update(Math.Max(progress, MinimumProgress));

            // A cancel from the progress dialog becomes a PublishCancel notification. The bar is
            // not ended here in that case.
            if (_progress.IsCanceled)
            {
                PubSub.Instance.Publish(Notification.PublishCancel);
            }
            else if (progress == MaximumProgress)
            {
                Application.EndProgress();
            }
        }

        private void UploadPwfCell()
        {
            // A missing file advances the chain with EmptyUuid instead of uploading.
            // CreatePWFBundle then detects that marker.
            if (!File.Exists(FileNames[FileName.PwfCell]))
            {
                OnUploadPWFNext(FileNames[FileName.PwfCell], EmptyUuid);
                return;
            }
            _logger.Verbose($"Starting upload to S3: {FileNames[FileName.PwfCell]}");
            PubSub.Instance.Publish(Notification.PublishUpload);
            S3Mediator s3Mediator = new S3Mediator();
            // The cell file is uploaded with a .cell suffix on the document name. OnUploadPWFNext
            // uses its completed path to start the mesh upload.
            s3Mediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, FileNames[FileName.PwfCell], "application/vnd.pwf",
                Path.GetFileName(Application.ActiveDocument.CurrentFileName) + ".cell", OnUploadPWFNext, OnUploadFail);
        }

        private void UploadPwfNode()
        {
            // The same shortcut for a missing file as for the cell: the chain moves on with the
            // marker instead of uploading.
            if (!File.Exists(FileNames[FileName.PwfNode]))
            {
                OnUploadPWFNext(FileNames[FileName.PwfNode], EmptyUuid);
                return;
            }
            _logger.Verbose($"Starting upload to S3: {FileNames[FileName.PwfNode]}");
            PubSub.Instance.Publish(Notification.PublishUpload);
            S3Mediator s3Mediator = new S3Mediator();
            s3Mediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, FileNames[FileName.PwfNode], "application/vnd.pwf",
                Path.GetFileName(Application.ActiveDocument.CurrentFileName) + ".node", OnUploadPWFNext, OnUploadFail);
        }

        private void UploadPwfMeshnode()
        {
            if (!File.Exists(FileNames[FileName.PwfMeshNode]))
            {
                OnUploadPWFNext(FileNames[FileName.PwfMeshNode], EmptyUuid);
                return;
            }
            _logger.Verbose($"Starting upload to S3: {FileNames[FileName.PwfMeshNode]}");
            PubSub.Instance.Publish(Notification.PublishUpload);
            S3Mediator s3Mediator = new S3Mediator();
            s3Mediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, FileNames[FileName.PwfMeshNode], "application/vnd.pwf",
                Path.GetFileName(Application.ActiveDocument.CurrentFileName) + ".meshnode", OnUploadPWFNext, OnUploadFail);
        }

        private void UploadPwfMesh()
        {
            if (!File.Exists(FileNames[FileName.PwfMesh]))
            {
                OnUploadPWFNext(FileNames[FileName.PwfMesh], EmptyUuid);
                return;
            }
            _logger.Verbose($"Starting upload to S3: {FileNames[FileName.PwfMesh]}");
            PubSub.Instance.Publish(Notification.PublishUpload);
            S3Mediator s3Mediator = new S3Mediator();
            s3Mediator.UploadPathImproved(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, FileNames[FileName.PwfMesh], "application/vnd.pwf",
                Path.GetFileName(Application.ActiveDocument.CurrentFileName) + ".mesh", OnUploadPWFNext, OnUploadFail);
        }

        public void PublishCancel()
        {
            // The source is null before the first Publish, and the null-conditional call then does
            // nothing.
            _cancellationToken?.Cancel();
            EndProgress();
            _logger.Verbose("Publish Cancelled");
        }

        private void EndProgress()
        {
            // Nothing is ended when no progress was ever begun or when it has already been
            // disposed.
            if (_progress != null && !_progress.IsDisposed)
            {
                Application.EndProgress();
            }
        }

        public void CreateRevision()
        {
            // A revision cannot be posted without a model, so error 80 ends the chain here.
            if (CurrentBimModel == null)
            {
                PubSub.Instance.Publish(Notification.PublishError, 80);
                return;
            }
            _logger.Verbose("Uploads successful. POSTing model revision.");

            Dictionary<BoundaryName, Boundary> boundaries = GetBoundaries();

            // Suitability comes from the selected Status. Both upload UUIDs must already have been
            // captured by the PMF chain, which calls this method only after the SQLite upload
            // completes.
            BimModelRevision revision = new BimModelRevision
            {
                BimFileId = lazyLoader.BimFile.Id,
                BimModelId = CurrentBimModel.Id,
                Suitability = Status.InternalName,
                MinBoundary = boundaries[BoundaryName.MinRevisionBoundary],
                MaxBoundary = boundaries[BoundaryName.MaxRevisionBoundary],
                Rotation = boundaries[BoundaryName.Rotation],
                ObjectDefinitionUploadUuid = _s3SqlUuid,
                PublishStatus = "ready",
                PublishedModelUploadUuid = _s3PmfUuid,
                PublisherName = "nw_publisher",
                PublisherVersion = AppInfo.Version
            };

            var bimModelsMediator = new BimModelsMediator();

            bimModelsMediator.PostBimModelRevision(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, revision);

            // The UUIDs are cleared once the revision has been posted, so a later publish cannot
            // reuse them.
            _s3SqlUuid = string.Empty;
            _s3PmfUuid = string.Empty;
        }

        public void OnPostBimModelRevision(BimModelRevision bimModelRevision, bool success)
        {
            if (!success)
            {
                // A failed revision POST ends the chain with error 76.
                PubSub.Instance.Publish(Notification.PublishError, 76);
                return;
            }

            _logger.Verbose(string.Format($"Model revision POST successful. POSTing viewpoints {_bimViewpoints.Count} association with Revision."));
            _revision = bimModelRevision;
            // Viewpoints removed in the edit view are linked to the new revision too, so every
            // association is sent in one request. All of them are non-primary.
            _bimViewpoints.AddRange(_bimViewpointsDeleted);

            if (_bimViewpoints.Count > 0)
            {
                var viewpointRevisionAssociations = new List<BimModelRevisionViewpointAssociation>();

                foreach (var bimViewpoint in _bimViewpoints)
                {
                    viewpointRevisionAssociations.Add(new BimModelRevisionViewpointAssociation
                    {
                        BimModelRevisionId = bimModelRevision.Id,
                        BimViewpointId = bimViewpoint.Id,
                        Primary = false
                    });
                }
                // The lists are cleared only after the association list has been built, because
                // each association keeps just the Ids.
                _bimViewpointsDeleted.Clear();
                _bimViewpointsForUpload.Clear();
                var bimViewpointsMediator = new BimViewpointsMediator();
                bimViewpointsMediator.PostBimModelRevisionViewpointsAssociation(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId,
                    viewpointRevisionAssociations.ToArray(), GetType());
            }
            else
            {
                // With no viewpoints, the same success path moves straight on to the plans step.
                OnPostBimModelRevisionViewpointsAssociation(true);
            }
        }

        public void OnPostBimModelRevisionViewpointsAssociation(bool success)
        {
            if (_currentView != PublishPaneView.PublishProcess)
            {
                return;
            }

            if (!success)
            {
                PubSub.Instance.Publish(Notification.PublishError, 82);
                return;
            }

            _logger.Verbose("PostBimModelRevisionViewpointsAssociation association POST successful. POSTing model revision plans.");

            // Every plan in the form is linked to _revision. ValidateFields requires at least one
            // plan, so the array is normally not empty.
            List<BimModelRevisionPlan> bimModelRevisionPlans = new List<BimModelRevisionPlan>();
            foreach (var plan in Plans)
            {
                bimModelRevisionPlans.Add(new BimModelRevisionPlan
                {
                    BimModelRevisionId = _revision.Id,
                    BimPlanId = plan.Id
                });
            }

            var bimModelRevisionPlansMediator = new BimModelRevisionPlansMediator();
            bimModelRevisionPlansMediator.PostBimModelRevisionPlans(lazyLoader.BimFile.CompanyId,
                lazyLoader.BimFile.ProjectId, bimModelRevisionPlans.ToArray(), GetType());
        }

        public void OnPostBimModelRevisionPlans(BimModelRevisionPlan[] bimModelRevisionPlans, bool success)
        {
            if (_currentView != PublishPaneView.PublishProcess)
            {
                return;
            }

            if (!success)
            {
                PubSub.Instance.Publish(Notification.PublishError, 77);
                return;
            }

            _logger.Verbose(string.Format($"Revision plans POST successful. POSTing viewpoint association to company {lazyLoader.BimFile.CompanyId}, " +
                                          $"project {lazyLoader.BimFile.ProjectId}"));
            var bimViewpointsMediator = new BimViewpointsMediator();
            // The home viewpoint is the only association flagged as primary. The PWF export starts
            // only after this link succeeds.
            bimViewpointsMediator.PostBimViewpointAssociation(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId,
                _homeViewpoint.Id, new VeldalinItem {ItemId = _revision.Id, ItemType = nameof(BimModelRevision), Primary = true}, GetType());
        }

        public void OnPostBimViewpointAssociation(bool success)
        {
            // The reply is ignored while no home viewpoint is held. Failures report error 78 only
            // while the process view is shown.
            if (_homeViewpoint == null)
            {
                return;
            }

            if (!success)
            {
                if (_currentView == PublishPaneView.PublishProcess)
                {
                    PubSub.Instance.Publish(Notification.PublishError, 78);
                }
                return;
            }
            // The boundaries are read again from the current clip planes, and the file names from
            // Publish are reused for the PWF export.
            ProcessPWF(FileNames, GetBoundaries());
        }

        public void OnPostBimGeometryFileBundle(BimGeometryFileBundle bimFile, bool success)
        {
            if (!success)
            {
                _logger.Error("Warning - PWF uploading failed", null);
                try
                {
                    throw new Exception($"PWF upload failed");
                }
                catch (Exception exception)
                {
                    BugsnagHelper.Warning(exception);
                }
            }
            else
            {
                _logger.Verbose("Model revision plans batch POST successful. Publish complete.");
            }
            // Completion runs on both branches, so a failed bundle still ends as a completed
            // publish, only with a warning.
            PublishComplete();
        }

        private void PublishComplete()
        {
            // Progress ends before ResetUi clears _revision. TrackSuccessEvent reads the revision
            // Id and the PMF and SQLite sizes before its first await, so those reads come before
            // the reset and before CleanupPublishFiles deletes the files.
            PubSub.Instance.Publish(Notification.PublishComplete);
            PublishProgress(MaximumProgress);
            TrackSuccessEvent();
            ResetUi();
            CleanupPublishFiles();
        }

        private async void TrackSuccessEvent()
        {
            // An unsaved document has no file to measure, so only the bare success event is sent,
            // with no sizes or timing.
            if (!File.Exists(Application.ActiveDocument.CurrentFileName))
            {
                await _analyticsHelper.TrackEventAsync(
                        lazyLoader.BimFile.CompanyId,
                        AnalyticKeys.Publish.SucceededKey,
                        null
                    );

                return;
            }

            // Sizes are reported in whole MiB by integer division, so 1.5 MiB counts as 1.
            long inputFileSize = new FileInfo(Application.ActiveDocument.CurrentFileName).Length / 1_048_576;
            // Example: a PMF of 3,145,728 bytes is reported as 3.
            long pmfFileSize = new FileInfo(FileNames[FileName.Pmf]).Length / 1_048_576;
            long sqliteFileSize = new FileInfo(FileNames[FileName.Sqlite]).Length / 1_048_576;
            TimeSpan timeElapsed = DateTime.Now - _starTime;

            await _analyticsHelper.TrackEventAsync(
                    lazyLoader.BimFile.CompanyId,
                    AnalyticKeys.Publish.SucceededKey,
                    new Dictionary<string, object> {
                        {"bim_model_revision_id", _revision.Id},
                        {"input_file_size", inputFileSize},
                        {"pmf_file_size", pmfFileSize},
                        {"sqlite_file_size", sqliteFileSize},
                        {"processing_time", timeElapsed.TotalSeconds}
                    }
                );
        }

        private void SetFileNames()
        {
            // Every temp file is named after the document's source Guid, so a later publish of the
            // same document reuses and overwrites the same paths.
            Guid guid = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            // Example: with source Guid G, the PMF is G.pmf and its compressed form is G.pmf.lzma,
            // both in the folder that SettingsHelper.GetTempPath returns.
            FileNames = new Dictionary<FileName, string>()
            {
                [FileName.PwfCell] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.cell"),
                [FileName.PwfNode] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.node"),
                [FileName.PwfMeshNode] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.meshnode"),
                [FileName.PwfMesh] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.mesh"),
                [FileName.Pmf] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.pmf"),
                [FileName.CompressedPmf] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.pmf.lzma"),
                [FileName.Sqlite] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.sqlite3"),
                [FileName.CompressedSqlite] = Path.Combine(SettingsHelper.GetTempPath(), $"{guid}.sqlite3.lzma")
            };
        }

        /// <summary>
        /// Returns all five entries, always. Every value is null when RespectSectionsAndHidden is
        /// false, so callers test the export entries for null to choose the unbounded export.
        /// </summary>
        private Dictionary<BoundaryName, Boundary> GetBoundaries()
        {
            Dictionary<BoundaryName, Boundary> boundaries = new Dictionary<BoundaryName, Boundary>
            {
                [BoundaryName.MinExportBoundary] = null,
                [BoundaryName.MaxExportBoundary] = null,
                [BoundaryName.MinRevisionBoundary] = null,
                [BoundaryName.MaxRevisionBoundary] = null,
                [BoundaryName.Rotation] = null
            };

            if (!RespectSectionsAndHidden)
            {
                // Don't worry about boundary stuff
                return boundaries;
            }

            ClipPlaneSet clipPlaneSet = NavisworksViews.GetClipPlanes();

            // The section box is used only when clipping is on and an oriented box exists.
            // Otherwise every boundary is a zero vector, which is not null, so the bounded export
            // overloads still run, with zeros.
            if (clipPlaneSet.Enabled && clipPlaneSet.OrientedBox != null)
            {
                _logger.Verbose("GetBoundaries with bounding box.");

                // The export bounds get the enclosing box that accounts for rotation. The revision
                // bounds keep the raw box corners, and the rotation is sent separately.
                SetExportBoundary(clipPlaneSet, boundaries);

                boundaries[BoundaryName.MinRevisionBoundary] = new Boundary
                {
                    X = clipPlaneSet.OrientedBox.Box[0][0],
                    Y = clipPlaneSet.OrientedBox.Box[0][1],
                    Z = clipPlaneSet.OrientedBox.Box[0][2]
                };

                boundaries[BoundaryName.MaxRevisionBoundary] = new Boundary
                {
                    X = clipPlaneSet.OrientedBox.Box[1][0],
                    Y = clipPlaneSet.OrientedBox.Box[1][1],
                    Z = clipPlaneSet.OrientedBox.Box[1][2]
                };

                // A missing rotation array is sent as zeros on all three axes.
                boundaries[BoundaryName.Rotation] = new Boundary
                {
                    X = clipPlaneSet.OrientedBox.Rotation?[0] ?? 0,
                    Y = clipPlaneSet.OrientedBox.Rotation?[1] ?? 0,
                    Z = clipPlaneSet.OrientedBox.Rotation?[2] ?? 0
                };
            }
            else
            {
                _logger.Verbose("GetBoundaries without bounding box.");

                boundaries[BoundaryName.MinExportBoundary] = new Boundary
                {
                    X = 0.0,
                    Y = 0.0,
                    Z = 0.0
                };

                boundaries[BoundaryName.MaxExportBoundary] = new Boundary
                {
                    X = 0.0,
                    Y = 0.0,
                    Z = 0.0
                };

                boundaries[BoundaryName.MinRevisionBoundary] = new Boundary
                {
                    X = 0.0,
                    Y = 0.0,
                    Z = 0.0
                };

                boundaries[BoundaryName.MaxRevisionBoundary] = new Boundary
                {
                    X = 0.0,
                    Y = 0.0,
                    Z = 0.0
                };

                boundaries[BoundaryName.Rotation] = new Boundary
                {
                    X = 0.0,
                    Y = 0.0,
                    Z = 0.0
                };
            }

            // Only the revision boundaries are converted to feet here. The export boundaries stay
            // in document units: ExportPmf takes them as they are, and ProcessPWF scales them
            // itself. In the zero-vector case this multiplication changes nothing.
            if (Application.ActiveDocument.Units != Units.Feet)
            {
                // Example: if the factor from the document unit to feet is about 3.28, a revision
                // bound of 10 becomes about 32.8.
                double scaleFactor =
                    UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Feet);

                boundaries[BoundaryName.MinRevisionBoundary].X *= scaleFactor;
                boundaries[BoundaryName.MinRevisionBoundary].Y *= scaleFactor;
                boundaries[BoundaryName.MinRevisionBoundary].Z *= scaleFactor;

                boundaries[BoundaryName.MaxRevisionBoundary].X *= scaleFactor;
                boundaries[BoundaryName.MaxRevisionBoundary].Y *= scaleFactor;
                boundaries[BoundaryName.MaxRevisionBoundary].Z *= scaleFactor;
            }

            return boundaries;
        }

        public void ViewChangePublishPane(PublishPaneView paneView)
        {
            // The callbacks compare against _currentView, so it is set before anything else runs.
            _currentView = paneView;

            if (paneView == PublishPaneView.Publish)
            {
                // Removing the handler before adding it keeps a single subscription however often
                // the view is entered.
                Application.ActiveDocument.SavedViewpoints.Changed -= OnSavedViewpointsChanged;
                Application.ActiveDocument.SavedViewpoints.Changed += OnSavedViewpointsChanged;
                // Locations and models are loaded on each entry. The models list feeds the
                // duplicate-name check in ValidateFields.
                lazyLoader.LazyLoadLocations();
                lazyLoader.LazyLoadBimModels();
                // A new timer is created on every entry to the Publish view, so this Tick
                // subscription goes on a fresh timer each time.
                SetDebounceTimer();
                _debounceTimer.Tick += DebounceComplete;
            }
            else
            {
                Application.ActiveDocument.SavedViewpoints.Changed -= OnSavedViewpointsChanged;
                // The null-conditional covers the case where the timer does not exist yet because
                // the Publish view has never been entered.
                _debounceTimer?.Stop();
                ShowSpinner = false;
                ShowInstructions = false;

                // A capture still in progress is abandoned when the user leaves. A save in flight,
                // where the button is disabled, is left alone.
                if (HomeViewpointButtonText == Resources.Save && HomeViewpointButtonEnabled)
                {
                    HomeViewpointButtonText = Resources.Add;
                    ShowHomeViewpoint = false;
                }
            }

            // The snapshot listeners are removed on every view change, including re-entry to
            // Publish, so capture mode never carries over into a new visit.
            HandleSnapshotEvents(false);
        }

        private void OnSavedViewpointsChanged(object sender, SavedItemChangedEventArgs e)
        {
            // Only changes that carry an old item can affect the tree, and a rebuild happens only
            // when that item is currently listed.
            if (e.OldItem == null)
            {
                return;
            }
            // Only the Guid of the old item is compared with the listed items.
            var found = Viewpoints.FirstOrDefault(x => x.Guid == e.OldItem.Guid);
            if (found != null)
            {
                ReBuildTree();
                UpdateViewpointsToExport();
            }
        }

        /// <summary>
        /// Keeps the shown viewpoints plus every ancestor from fresh Navisworks data. It also
        /// restores the expanded and visible flags, because the fresh items come without them.
        /// </summary>
        private void ReBuildTree()
        {
            // Collect GUIDs we must keep (viewpoints + all their ancestors)
            var requiredGuids = Viewpoints
                .Select(v => v.Guid)
                .ToHashSet();

            HashSet<Guid> expandedViewpoints = Viewpoints.Where(v => v.IsExpanded).Select(v => v.Guid).ToHashSet();
            HashSet<Guid> visibleViewpoints = Viewpoints.Where(v => v.IsVisible).Select(v => v.Guid).ToHashSet();
            var freshData = SavedViewpoints.GetSavedViewpoints(true).ToList();
            var freshDict = freshData.ToDictionary(v => v.Guid);

            // Example: keeping viewpoint V in folder B inside A adds B and then A. A later
            // viewpoint in B stops at B, because Add returns false for it.
            foreach (var guid in requiredGuids.ToList())
            {
                if (freshDict.TryGetValue(guid, out var vp))
                {
                    var parentGuid = vp.ParentGuid;
                    while (parentGuid != Guid.Empty)
                    {
                        // Stops climbing when an ancestor is already in the set, because its chain
                        // was added earlier, or when it is absent from the fresh data.
                        if (!requiredGuids.Add(parentGuid) ||
                            !freshDict.TryGetValue(parentGuid, out var parent))
                        {
                            break;
                        }
                        parentGuid = parent.ParentGuid;
                    }
                }
            }

            // The kept items follow the order of the fresh data, not the order of the old tree.
            var filteredFreshData = freshData.Where(v => requiredGuids.Contains(v.Guid)).ToList();

            // Pruning drops groups left without a shown child, for example a folder whose only
            // listed viewpoint was deleted in Navisworks.
            var cleanedData = PruneEmptyFolders(filteredFreshData);

            var newDict = cleanedData.ToDictionary(x => x.Guid);
            foreach (var item in cleanedData)
            {
                if (expandedViewpoints.Contains(item.Guid))
                {
                    item.IsExpanded = true;
                }
                if (visibleViewpoints.Contains(item.Guid))
                {
                    item.IsVisible = true;
                }
            }
            // If parents precede their children in the list, walking it backwards lets an expanded
            // grandchild mark its parent before that parent is visited. Expansion then reaches
            // every ancestor.
            for (var i = cleanedData.Count - 1; i >= 0; i--)
            {
                var item = cleanedData[i];
                if (item.IsExpanded && item.ParentGuid != Guid.Empty &&
                    newDict.TryGetValue(item.ParentGuid, out var parent))
                {
                    parent.IsExpanded = true;
                }
            }
            // The collection is cleared and then refilled item by item, so bound views see a reset
            // followed by the adds.
            Viewpoints.Clear();
            foreach (var item in cleanedData)
            {
                Viewpoints.Add(item);
            }
        }

        /// <summary>
        /// Iteratively removes empty viewpoint groups (IsGroup == true) until no more
        /// groups with zero children remain. This handles cascading empty branches.
        /// Regular viewpoints (IsGroup == false) are always kept, and any parent
        /// chain of those kept viewpoints is preserved.
        /// </summary>
        private List<ViewpointItemModel> PruneEmptyFolders(List<ViewpointItemModel> listToPrune)
        {
            HashSet<Guid> parentGuids;
            // Repeats until a pass removes nothing. For example, removing an empty group A can
            // leave its parent B with no children, and B goes on the next pass.
            do
            {
                // Example: groups A > B > C with no viewpoints. Pass one removes C, pass two B,
                // pass three A, and pass four removes nothing. The list passed in is changed in
                // place and returned.
                parentGuids = listToPrune
                    .Select(v => v.ParentGuid)
                    .ToHashSet();
            }
            while (listToPrune.RemoveAll(item => item.IsGroup && !parentGuids.Contains(item.Guid)) != 0);
            return listToPrune;
        }

        public void OnPostBimPlan(BimPlan bimPlan, bool success)
        {
            if (_currentView != PublishPaneView.Publish)
            {
                return;
            }

            if (!success)
            {
                PubSub.Instance.Publish(Notification.PublishError, 79);
                return;
            }

            // A plan is added only when its level appears in lazyLoader.BimLevels. A plan with an
            // unknown level is skipped without an alert.
            foreach (var bimLevel in lazyLoader.BimLevels)
            {
                if (bimLevel.Id == bimPlan.BimLevelId)
                {
                    Plans.Add(new BimPlanItemViewModel
                    {
                        Id = bimPlan.Id,
                        SnapshotPath = bimPlan.Image.Url,
                        Title = string.IsNullOrEmpty(bimPlan.Title) ? Resources.NoTitle : bimPlan.Title
                    });
                }
            }
            ValidateFields();
        }

        public void OnGetBimModelRevisionPlans(BimModelRevisionPlan[] revisionPlans, bool success)
        {
            if (_currentView != PublishPaneView.Publish)
            {
                return;
            }

            // Plans are replaced, not merged, and the loading indicator is hidden even when the
            // request failed.
            Plans.Clear();
            ShowLoading = false;

            if (success)
            {
                foreach (var plan in revisionPlans)
                {
                    Plans.Add(new BimPlanItemViewModel
                    {
                        Id = plan.BimPlan.Id,
                        SnapshotPath = plan.BimPlan.Image.Url,
                        Title = string.IsNullOrEmpty(plan.BimPlan.Title) ? "No title" : plan.BimPlan.Title
                    });
                }
                ValidateFields();
            }
        }

        private bool IsNewFolderCreated(BimViewFolder[] bimViewFolders)
        {
            foreach (var bimViewFolder in bimViewFolders)
            {
                // Any returned Id missing from the cached folders counts as new. Example: a cache
                // of {1,2} and a reply of {1,3} return true when 3 is reached.
                if (lazyLoader.BimViewFolders.FirstOrDefault(f => f.Id == bimViewFolder.Id) == null)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnRemoveClick(long planId)
        {
            for (var i = 0; i < Plans.Count; i++)
            {
                if (Plans[i].Id == planId)
                {
                    // Only the first plan with the Id is removed, and validation runs right away.
                    Plans.RemoveAt(i);
                    ValidateFields();
                    return;
                }
            }
        }

        private void ResetUi()
        {
            Plans.Clear();
            // CurrentBimModel, Status and Title are set through their properties, which validate.
            // That validation returns early outside the Publish view.
            CurrentBimModel = null;
            Status = null;
            Title = string.Empty;
            IsLocalPublish = false;
            PublishButtonEnabled = false;
            RespectSectionsAndHidden = true;
            UpdateSectionBoxWarning();
            ResetHomeViewpoint();
            Viewpoints.Clear();
            _bimViewpoints.Clear();
            _bimViewpointsDeleted.Clear();
            _bimViewpointsForUpload.Clear();
            _viewpointsToExport.Clear();
            _folders.Clear();
            _revision = null;
        }

        private void ResetHomeViewpoint()
        {
            ShowHomeViewpoint = false;
            ShowInstructions = false;
            HomeViewpointButtonEnabled = true;
            HomeViewpointButtonText = Resources.Add;
            _homeViewpoint = null;
        }

        /// <summary>
        /// Only a model with no revisions is deleted, so existing models survive a failed new
        /// revision.
        /// </summary>
        private void RollBack()
        {
            // New model - has no revisions - delete
            if (CurrentBimModel.RevisionsCount == 0)
            {
                var bimModelsMediator = new BimModelsMediator();
                bimModelsMediator.DeleteBimModel(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, CurrentBimModel.Id);
                // An existing model that already has revisions is kept and stays selected.
                CurrentBimModel = null;
            }
        }

        private void CleanupPublishFiles()
        {
            if (FileNames != null)
            {
                foreach (var fileName in FileNames)
                {
                    // Every entry is deleted, including the compressed and PWF files. File.Delete
                    // does not throw when only the file itself is absent.
                    File.Delete(fileName.Value);
                }
            }
        }

        /// <summary>
        /// The debounce delay grows with model size. The size is rounded to MB and clamped between
        /// 50 and 150, then multiplied by 10 ms. An 80 MB file gives 800 ms, anything up to 50 MB
        /// gives 500 ms, and 200 MB gives 1500 ms. Unsaved or relative paths use 500 ms.
        /// </summary>
        private void SetDebounceTimer()
        {
            var currentFileName = Application.ActiveDocument.CurrentFileName;
            long fileSizeBytes = 0;

            if (!Path.IsPathRooted(currentFileName) || !File.Exists(currentFileName))
            {
                _debounceTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(500)
                };

                return;
            }

            if (!string.IsNullOrEmpty(currentFileName))
            {
                fileSizeBytes = new FileInfo(currentFileName).Length;
            }

            // Determine file size in MB, rounded, and clamp between 50 and 150
            int fileSizeMb = (int)Math.Round(fileSizeBytes / 1_000_000.0);
            fileSizeMb = Math.Max(fileSizeMb, 50);
            fileSizeMb = Math.Min(fileSizeMb, 150);

            // Scale timer length with clamped file size
            int timerIntervalMilliSeconds = fileSizeMb * 10;

            _debounceTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(timerIntervalMilliSeconds)
            };
        }

        public void FileNameChanged()
        {
            // When the document changes, the whole form and all publish state are discarded.
            ResetUi();
        }

        public void ModelViewChange(ModelViewChangeEventData modelViewChangeEventData)
        {
            if (modelViewChangeEventData.NavigatingTo != PublishPaneView.Publish)
            {
                return;
            }

            if (modelViewChangeEventData.NavigatingFrom == PublishPaneView.Models)
            {
                // Entering from Models clears any leftover uploading alert and resets the form
                // before the saved viewpoints are read.
                PubSub.Instance.Publish(Notification.MessageRemovePublish, _uploading);
                ResetUi();
                SavedViewpoints.GetSavedViewpoints(true); // With this call to Navisworks API we get valid Guids
            }

            if (modelViewChangeEventData.NavigatingFrom == PublishPaneView.PublishVersionOrEdit)
            {
                // The parameter is cast with as, so any other payload type is ignored.
                UpdateViewNavigationParameter updateViewNavigationParameter = modelViewChangeEventData.Parameter as UpdateViewNavigationParameter;

                if (updateViewNavigationParameter != null)
                {
                    PublishVersion(updateViewNavigationParameter);
                }
            }
        }

        private void PublishVersion(UpdateViewNavigationParameter updateViewNavigationParameter)
        {
            // The edit flow reuses the new-model chain from OnPostBimModel. The model, home
            // viewpoint, viewpoints, plans and status come from the edit view.
            _isPublishingNewModel = false;
            IsLocalPublish = updateViewNavigationParameter.IsLocalPublish;
            CurrentBimModel = updateViewNavigationParameter.BimModel;
            _homeViewpoint = updateViewNavigationParameter.HomeViewpoint;
            // Deleted viewpoints collect here until OnPostBimModelRevision links them to the
            // revision and clears the list.
            _bimViewpointsDeleted.AddRange(updateViewNavigationParameter.DeletedBimViewpoints);
            Viewpoints.Clear();
            foreach (var viewPoint in updateViewNavigationParameter.Viewpoints)
            {
                Viewpoints.Add(viewPoint);
            }
            UpdateViewpointsToExport();
            Plans.Clear();
            foreach (var plan in updateViewNavigationParameter.Plans)
            {
                Plans.Add(plan);
            }
            Status = updateViewNavigationParameter.Status;
            // The chain starts immediately with success, without any model POST.
            OnPostBimModel(CurrentBimModel, true);
        }

        /// <summary>
        /// The result is applied only while a home viewpoint exists and one of the editing views is
        /// active. On success the URL becomes the snapshot path, which later triggers a download.
        /// </summary>
        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            if (_homeViewpoint == null || (_currentView != PublishPaneView.Publish
                                           && _currentView != PublishPaneView.PublishVersionOrEdit && _currentView != PublishPaneView.AddViewpoint))
            {
                return;
            }

            if (success)
            {
                _homeViewpoint = bimViewpoint;
                HomeViewpointSnapshotPath = bimViewpoint.Snapshot.Url;
                HomeViewpointButtonText = Resources.Edit;
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAddPublish, _homeViewpointError);
                HomeViewpointButtonText = Resources.Add;
            }

            HomeViewpointButtonEnabled = true;
            // Validation ran first while the text was still Save. Turning the spinner off runs it
            // again with Edit, which can enable publishing.
            ShowSpinner = false;
        }

        /// <summary>
        /// Cancels any running export and removes all temp files for this publish.
        /// </summary>
        public void PublishError(int errorCode)
        {
            EndProgress();
            _cancellationToken?.Cancel();
            CleanupPublishFiles();
        }

        public void HandleSnapshotEvents(bool handle)
        {
            // True subscribes to both current-view changes and ended transactions, and both go
            // through the debounce in OnViewpointChanged. False removes both.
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
        /// Builds an axis-aligned box in document units that encloses the section box after its
        /// rotation. The box is centred on the origin, its 8 corners are rotated, and the result is
        /// shifted back to the centre.
        /// </summary>
        private void SetExportBoundary(ClipPlaneSet clipPlaneSet, Dictionary<BoundaryName, Boundary> boundaries)
        {
            // The coordinates are narrowed to float for System.Numerics, so some precision is lost
            // before the results are stored back as Boundary values.
            float minX = (float)clipPlaneSet.OrientedBox.Box[0][0];
            float minY = (float)clipPlaneSet.OrientedBox.Box[0][1];
            float minZ = (float)clipPlaneSet.OrientedBox.Box[0][2];
            float maxX = (float)clipPlaneSet.OrientedBox.Box[1][0];
            float maxY = (float)clipPlaneSet.OrientedBox.Box[1][1];
            float maxZ = (float)clipPlaneSet.OrientedBox.Box[1][2];

            float centerX = (minX + maxX) / 2;
            float centerY = (minY + maxY) / 2;
            float centerZ = (minZ + maxZ) / 2;

            // Rotation has to happen about the box centre, so the corners are made relative to it
            // first. For example, min (0,0,0) and max (4,2,0) have centre (2,1,0) and become ±2
            // and ±1.
            minX -= centerX;
            minY -= centerY;
            minZ -= centerZ;
            maxX -= centerX;
            maxY -= centerY;
            maxZ -= centerZ;

            // Calculate rotation matrix
            if (clipPlaneSet.OrientedBox.Rotation != null)
            {
                // A null rotation, or all three angles at zero, skips the matrix, and the
                // enclosing box is then the unrotated box.
                if (clipPlaneSet.OrientedBox.Rotation[0] != 0 ||
                    clipPlaneSet.OrientedBox.Rotation[1] != 0 ||
                    clipPlaneSet.OrientedBox.Rotation[2] != 0)
                {
                    // The angles arrive in degrees and are converted to radians before the
                    // trigonometric calls.
                    var angleX = DegreesToRadians(clipPlaneSet.OrientedBox.Rotation[0]);
                    var angleY = DegreesToRadians(clipPlaneSet.OrientedBox.Rotation[1]);
                    var angleZ = DegreesToRadians(clipPlaneSet.OrientedBox.Rotation[2]);

                    // Pre-calculate sin and cos values
                    var cosX = Math.Cos(angleX);
                    var sinX = Math.Sin(angleX);
                    var cosY = Math.Cos(angleY);
                    var sinY = Math.Sin(angleY);
                    var cosZ = Math.Cos(angleZ);
                    var sinZ = Math.Sin(angleZ);

                    var cosXcosZ = cosX * cosZ;
                    var cosXsinZ = cosX * sinZ;
                    var sinXcosZ = sinX * cosZ;
                    var sinXsinZ = sinX * sinZ;

                    // The rotation combines the X, Y and Z angles in degrees, after conversion to
                    // radians. The translation row stays zero because only a rotation about the
                    // origin is wanted.
                    var rotationMatrix = new Matrix4x4
                    {
                        M11 = (float)(cosY * cosZ),
                        M12 = (float)(cosXsinZ + sinXcosZ * sinY),
                        M13 = (float)(sinXsinZ - cosXcosZ * sinY),
                        M14 = 0,
                        M21 = (float)(-cosY * sinZ),
                        M22 = (float)(cosXcosZ - sinXsinZ * sinY),
                        M23 = (float)(sinXcosZ + cosXsinZ * sinY),
                        M24 = 0,
                        M31 = (float)sinY,
                        M32 = (float)(-sinX * cosY),
                        M33 = (float)(cosX * cosY),
                        M34 = 0,
                        M41 = 0,
                        M42 = 0,
                        M43 = 0,
                        M44 = 1
                    };

                    // Transform all corners of the centered axis-aligned bounding box
                    Vector3[] corners =
                    {
                        new Vector3(minX, minY, minZ),
                        new Vector3(minX, minY, maxZ),
                        new Vector3(minX, maxY, minZ),
                        new Vector3(maxX, minY, minZ),
                        new Vector3(minX, maxY, maxZ),
                        new Vector3(maxX, minY, maxZ),
                        new Vector3(maxX, maxY, minZ),
                        new Vector3(maxX, maxY, maxZ)
                    };

                    // min and max start as the unrotated centred extents and can only widen, so
                    // the result always contains the unrotated box as well. With the example above
                    // and 90° about Z, the corners become ±1 and ±2, giving ±2 and ±2, which is
                    // (0,-1,0) to (4,3,0) after the shift back.
                    for (int i = 0; i < 8; i++)
                    {
                        // Vector3.Transform treats the corner as a row vector with w equal to one.
                        // With the translation row at zero, only the upper 3x3 block acts on it.
                        var rotated = Vector3.Transform(corners[i], rotationMatrix);
                        minX = Math.Min(minX, rotated.X);
                        minY = Math.Min(minY, rotated.Y);
                        minZ = Math.Min(minZ, rotated.Z);
                        maxX = Math.Max(maxX, rotated.X);
                        maxY = Math.Max(maxY, rotated.Y);
                        maxZ = Math.Max(maxZ, rotated.Z);
                    }
                }
            }

            // Adding the centre back moves the enclosing box to where the section box actually is.
            boundaries[BoundaryName.MinExportBoundary] = new Boundary
            {
                X = minX + centerX,
                Y = minY + centerY,
                Z = minZ + centerZ
            };

            boundaries[BoundaryName.MaxExportBoundary] = new Boundary
            {
                X = maxX + centerX,
                Y = maxY + centerY,
                Z = maxZ + centerZ
            };
        }

        private double DegreesToRadians(double degrees)
        {
            // Example: 90 degrees gives π/2, about 1.5708.
            return degrees * Math.PI / 180;
        }

        private void UpdateSectionBoxWarning()
        {
            // The warning is shown exactly when the clip planes are disabled, and hidden whenever
            // they are enabled.
            bool sectionPlanesEnabled = NavisworksViews.GetClipPlanes().Enabled;
            ShowSectionBoxWarning = !sectionPlanesEnabled;
        }
    }
}

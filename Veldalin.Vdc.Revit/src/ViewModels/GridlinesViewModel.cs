/*
 * Lists the grids of the active Revit document and the project's BIM models that have revisions,
 * and exports the grids and levels as JSON so they can be linked to a model's current revision or
 * unlinked again. Loading runs as a chain of callbacks: LoadGrids requests the models,
 * OnGetProjectBimModels requests the existing links, and OnGetBimModelRevisionGridlines marks the
 * linked models and sets ModelsLoaded. An export writes a temp file and uploads it, posts a
 * BimGridline when the upload succeeds, and links that gridline in OnPostBimGridline.
 * _currentExports, keyed by the temp file name, carries the clicked model through those callbacks.
 * Failures raise footer errors through PubSub.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;

namespace Veldalin.Vdc.Revit.ViewModels
{
    internal class GridlinesViewModel : INotifyPropertyChanged,
        IOnDeleteBimModelRevisionGridline, IOnGetProjectBimModels,
        IOnGetBimModelRevisionGridlines, IOnPostBimGridline, IOnPostBimModelRevisionGridline,
        ISelectCompany, ISelectProject, IViewChange
    {
        private readonly UIApplication _uiApp;

        private long _companyId;
        private long _projectId;

        private string _fileName;
        /// <summary>
        /// Each footer error is kept as a single instance. A later MessageRemove then targets the
        /// same object that was added, and the footer's per-message guard shows each error only
        /// once.
        /// </summary>
        private readonly FooterItemViewModel _failedToAddGrids;
        private readonly FooterItemViewModel _failedToClearGrids;

        /// <summary>
        /// Sent with each uploaded gridline record to state which coordinate base the exported
        /// points use.
        /// </summary>
        string CoordinateSystem => IsInternal ? "internal" : "shared";

        public ObservableCollection<Grid> Grids { get; } = new ObservableCollection<Grid>();
        public ObservableCollection<BimModelWrapper> Models { get; } = new ObservableCollection<BimModelWrapper>();
        /// <summary>
        /// Holds exports that are still in flight. Entries are keyed by the generated
        /// "&lt;guid&gt;.json" name, so each callback in the upload and post chain can find the
        /// model that was clicked. LoadGrids clears it.
        /// </summary>
        private readonly Dictionary<string, BimModelWrapper> _currentExports = new Dictionary<string, BimModelWrapper>();

        public RelayCommand AddGridsClick { get; }
        public RelayCommand ClearGridsClick { get; }
        public RelayCommand LearnMoreClick { get; }
        public RelayCommand RetryClick { get; }

        public bool DisplayModels => Models.Count > 0;

        public event PropertyChangedEventHandler PropertyChanged;
        public string PathSpinner { get; }

        private bool _gridLinesAvailable;
        private bool _isInternal = true;
        private bool _modelsLoaded;
        private string _textLine1;
        private string _textLine2;
        private bool _showImage;
        private bool _showRetryButton;
        private bool _showSpinner;

        /// <summary>
        /// These setters raise PropertyChanged only when the value actually changes.
        /// </summary>
        public bool GridLinesAvailable
        {
            get => _gridLinesAvailable;
            set
            {
                if (_gridLinesAvailable != value)
                {
                    _gridLinesAvailable = value;
                    NotifyPropertyChanged(nameof(GridLinesAvailable));
                }
            }
        }
        public bool IsInternal
        {
            get => _isInternal;
            set
            {
                if (_isInternal != value)
                {
                    _isInternal = value;
                    NotifyPropertyChanged(nameof(IsInternal));
                }
            }
        }
        public bool ModelsLoaded
        {
            get => _modelsLoaded;
            set
            {
                if (_modelsLoaded != value)
                {
                    _modelsLoaded = value;
                    NotifyPropertyChanged(nameof(ModelsLoaded));
                    // DisplayModels has no backing field, so it is refreshed here, once the Models
                    // list has been filled before ModelsLoaded turns true.
                    NotifyPropertyChanged(nameof(DisplayModels));
                }
            }
        }
        public string TextLine1
        {
            get => _textLine1;
            set
            {
                if (_textLine1 != value)
                {
                    _textLine1 = value;
                    NotifyPropertyChanged(nameof(TextLine1));
                }
            }
        }
        public string TextLine2
        {
            get => _textLine2;
            set
            {
                if (_textLine2 != value)
                {
                    _textLine2 = value;
                    NotifyPropertyChanged(nameof(TextLine2));
                }
            }
        }
        public bool ShowImage
        {
            get => _showImage;
            set
            {
                if (_showImage != value)
                {
                    _showImage = value;
                    NotifyPropertyChanged(nameof(ShowImage));
                }
            }
        }
        public bool ShowRetryButton
        {
            get => _showRetryButton;
            set
            {
                if (_showRetryButton != value)
                {
                    _showRetryButton = value;
                    NotifyPropertyChanged(nameof(ShowRetryButton));
                }
            }
        }
        public bool ShowSpinner
        {
            get => _showSpinner;
            set
            {
                if (_showSpinner != value)
                {
                    _showSpinner = value;
                    NotifyPropertyChanged(nameof(ShowSpinner));
                }
            }
        }
        public GridlinesViewModel(UIApplication uiApp)
        {
            _uiApp = uiApp;

            // The Dismiss button runs a handler that publishes MessageRemove for this same
            // instance.
            _failedToAddGrids = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorExportingGrids,
                ButtonText = Resources.Dismiss,
                Action = OnDismissFailedToAddGrids
            };

            _failedToClearGrids = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorClearingGrids,
                ButtonText = Resources.Dismiss,
                Action = OnDismissFailedToClearGrids
            };

            PathSpinner = Constants.ImagePath.SpinnerSmall;
            AddGridsClick = new RelayCommand(param =>
            {
                OnAddGridsClick((BimModelWrapper)param);
            });

            ClearGridsClick = new RelayCommand(param =>
            {
                OnClearGridsClick((BimModelWrapper)param);
            });

            LearnMoreClick = new RelayCommand(param =>
            {
                OnLearnMoreClick();
            });

            RetryClick = new RelayCommand(param =>
            {
                OnRetryClick();
            });
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Finds the model by the link id stored on it and clears its busy flag whatever the
        /// result. On success the model is marked as not linked and its stored id is reset to 0.
        /// </summary>
        public void OnDeleteBimModelRevisionGridline(long bimModelRevisionGridlineId, bool success)
        {
            var deletedGridlines = Models.FirstOrDefault(m => m.BimModelRevisionGridlineId == bimModelRevisionGridlineId);
            if (deletedGridlines != null)
            {
                deletedGridlines.IsCommandExecuting = false;
            }

            if (success)
            {
                if (deletedGridlines != null)
                {
                    deletedGridlines.IsGridlinesAdded = false;
                    deletedGridlines.BimModelRevisionGridlineId = 0;
                }
            }
            else
            {
                LogHelper.Log.Error($"{nameof(OnDeleteBimModelRevisionGridline)} failed for {bimModelRevisionGridlineId}");
                PubSub.Instance.Publish(Notification.MessageAdd, _failedToClearGrids);
            }
        }

        public void OnGetProjectBimModels(BimModel[] bimModels, bool success)
        {
            // The list is cleared first, so a failed request leaves it empty. On failure no link
            // request follows and ModelsLoaded stays false.
            Models.Clear();

            if (!success)
            {
                return;
            }

            // Only models with at least one revision are listed, ordered by title. Each listed
            // model is later addressed by its CurrentRevision id.
            foreach (var model in bimModels.Where(model => model.RevisionsCount > 0).OrderBy(model => model.Title))
            {
                Models.Add(new BimModelWrapper
                {
                    BimModel = model,
                    IsGridlinesAdded = false
                });
            }

            var bimModelsMediator = new BimModelRevisionGridlinesMediator();
            // Requests the existing links for every listed current revision; the answer arrives in
            // OnGetBimModelRevisionGridlines.
            bimModelsMediator.GetBimModelRevisionGridlines(_companyId, _projectId, Models.Select(m=> m.BimModel.CurrentRevision.Id).ToArray());
        }
        
        /// <summary>
        /// Marks each listed model whose id matches a returned link as added, and stores the link
        /// id that OnClearGridsClick later deletes. Links for models that are not listed are
        /// ignored. ModelsLoaded turns true even on failure, and the list then shows every model as
        /// not added.
        /// </summary>
        public void OnGetBimModelRevisionGridlines(BimModelRevisionGridline[] bimModelRevisionGridlines, bool success)
        {
            if (success)
            {
                foreach (var bimModelRevisionGridline in bimModelRevisionGridlines)
                {
                    var model = Models.FirstOrDefault(m => m.BimModel.Id == bimModelRevisionGridline.BimModelId);
                    if (model != null)
                    {
                        model.IsGridlinesAdded = true;
                        model.BimModelRevisionGridlineId = bimModelRevisionGridline.BimModelRevisionGridlineId;
                    }
                }
            }
            ModelsLoaded = true;
        }
        
        /// <summary>
        /// Turns a Revit point into an anonymous object that serializes with lower-case x, y and z
        /// names.
        /// </summary>
        private object CoordinateToLower(XYZ revitCoordinate)
        {
            return new
            {
                x = revitCoordinate.X,
                y = revitCoordinate.Y,
                z = revitCoordinate.Z,
            };
        }

        /// <summary>
        /// Builds the JSON payload {levels, gridlines} from every Level element and from the grids
        /// in Grids. With IsInternal set, all values stay in Revit's internal coordinates.
        /// Otherwise the points go through the inverted project transform and the elevations are
        /// shifted by the project position's elevation at the internal origin.
        /// </summary>
        private string CreateGridlinesData(Document document)
        {
            var projectLocation = document.ActiveProjectLocation;
            // We need to invert the calculated transform because we are moving FROM revit's coordinate system TO the 'internal' coordinate system.
            var transform = projectLocation.GetTotalTransform().Inverse;
            // Elevation offset of the internal origin in the project position; it is added only
            // when exporting in shared coordinates.
            var translation = projectLocation.GetProjectPosition(XYZ.Zero).Elevation;

            var revisionLevels = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(Level))
                .Cast<Level>().ToList();

            var levels = new List<object>();
            foreach (var level in revisionLevels)
            {
                // Example: a level at project elevation 3.0 with a translation of 10.0 is written
                // as 3.0 in internal coordinates and as 13.0 in shared coordinates.
                var elevation = level.ProjectElevation;
                if (!IsInternal)
                {
                    elevation += translation;
                }
                var item = new
                {
                    name = level.Name,
                    elevation
                };
                levels.Add(item);
            }

            var gridlines = new List<object>();
            foreach (var grid in Grids)
            {
                // We do all the math on the revit system and then apply the transform
                var startpoint = grid.Curve.GetEndPoint(0);
                var endpoint = grid.Curve.GetEndPoint(1);
                var outline = grid.GetExtents();
                var maxpoint = outline.MaximumPoint;
                var minpoint = outline.MinimumPoint;

                if (!IsInternal)
                {
                    startpoint = transform.OfPoint(startpoint);
                    endpoint = transform.OfPoint(endpoint);
                    maxpoint = transform.OfPoint(maxpoint);
                    minpoint = transform.OfPoint(minpoint);
                }

                var startPoint = CoordinateToLower(startpoint);
                var endPoint = CoordinateToLower(endpoint);
                var maxPoint = CoordinateToLower(maxpoint);
                var minPoint = CoordinateToLower(minpoint);
                // Stays null when the grid has no level; -1 is the integer value of Revit's
                // invalid element id.
                double? elevationFromLevel = null;
                if (grid.LevelId.IntegerValue != -1)
                {
                    // First throws if the level is not among the collected ones; OnAddGridsClick
                    // catches that and shows the export error. The elevation has the same base as
                    // the levels list above.
                    elevationFromLevel = revisionLevels.First(level => level.Id == grid.LevelId).ProjectElevation;
                    if (!IsInternal)
                    {
                        elevationFromLevel += translation;
                    }
                }

                // Each gridline entry holds the grid's name, both curve ends, the corners of its
                // extents as {x,y,z}, and the level elevation or null.
                var item = new
                {
                    name = grid.Name,
                    curveMax = maxPoint,
                    curveMin = minPoint,
                    curveStart = startPoint,
                    curveEnd = endPoint,
                    elevationFromLevel
                };
                gridlines.Add(item);
            }
            var model = new
            {
                levels,
                gridlines
            };
            return JsonConvert.SerializeObject(model);
        }

        /// <summary>
        /// Rebuilds the view from a clean state. Without a network connection it shows the offline
        /// message, image and retry button instead of loading.
        /// </summary>
        private void GridLinesReload()
        {
            ResetUi();
            if (!ConnectivityChecks.Network())
            {
                TextLine1 = Resources.ErrorConnectingToInternet;
                ShowRetryButton = true;
                ShowImage = true;
                return;
            }

            ShowSpinner = true;
            LoadGrids();
        }

        private void LoadGrids()
        {
            // With no open document the method returns without changing the UI.
            var doc = _uiApp?.ActiveUIDocument?.Document;
            if (doc == null)
            {
                return;
            }

            // An unsaved document has no path, so there is no file name to send with an export.
            // The user is asked to save and is offered a retry.
            if (string.IsNullOrEmpty(doc.PathName))
            {
                GridLinesAvailable = false;
                ShowSpinner = false;
                TextLine1 = Resources.SaveFile;
                TextLine2 = string.Empty;
                ShowImage = false;
                ShowRetryButton = true;
                return;
            }

            // Once old entries are dropped, callbacks from earlier exports no longer match any
            // model.
            _currentExports.Clear();
            // The document's file name is sent as FileName in OnUploadSuccess; it is not the temp
            // file name used as the export key.
            _fileName = Path.GetFileName(doc.PathName);
            ModelsLoaded = false;
            var gridlines = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .OfClass(typeof(Grid))
                .Cast<Grid>().ToList();

            Grids.Clear();
            foreach (var grid in gridlines)
            {
                Grids.Add(grid);
            }

            // With no grids the empty-state message is shown, but the models are still requested
            // below, and the answer arrives in OnGetProjectBimModels.
            GridLinesAvailable = Grids.Count > 0;
            if (!GridLinesAvailable)
            {
                ShowSpinner = false;
                TextLine1 = Resources.NoGridsFound;
                TextLine2 = Resources.NoGridsFoundDescriptive;
                ShowImage = true;
                ShowRetryButton = true;
            }

            var bimModelMediator = new BimModelsMediator();
            bimModelMediator.GetProjectBimModels(_companyId, _projectId);
        }

        /// <summary>
        /// Starts an export for one model: it builds the payload, writes it to a temp file named by
        /// a fresh GUID and hands the file to the upload, whose callbacks continue the chain. Any
        /// exception here, such as from the First lookup in CreateGridlinesData or a failed file
        /// write, clears the busy flag and shows the export error.
        /// </summary>
        private void OnAddGridsClick(BimModelWrapper bimModelWrapper)
        {
            try
            {
                bimModelWrapper.IsCommandExecuting = true;

                var doc = _uiApp.ActiveUIDocument.Document;
                LogHelper.Log.Information($"Export grids {bimModelWrapper.BimModel.Id}");

                var output = CreateGridlinesData(doc);

                // The same "<guid>.json" name serves as the temp file name, the upload name and
                // the _currentExports key.
                var guid = Guid.NewGuid().ToString() + ".json";
                var path = Path.Combine(Path.GetTempPath(), guid);
                File.WriteAllText(path, output);

                var s3Mediator = new S3Mediator();
                s3Mediator.UploadPathImproved(
                    _companyId,
                    _projectId,
                    path,
                    "application/json",
                    guid,
                    OnUploadSuccess,
                    OnUploadFail);

                // Registered so the later callbacks can find this model; a fresh GUID keeps the
                // key unique for Add.
                _currentExports.Add(guid, bimModelWrapper);
            }
            catch (Exception ex)
            {
                LogHelper.Log.Error(ex.Message, ex);
                bimModelWrapper.IsCommandExecuting = false;
                PubSub.Instance.Publish(Notification.MessageAdd, _failedToAddGrids);
            }
        }

        /// <summary>
        /// Removes the model's link using the id stored when the link was added or loaded. The
        /// result arrives in OnDeleteBimModelRevisionGridline, which clears the busy flag.
        /// </summary>
        private void OnClearGridsClick(BimModelWrapper bimModelWrapper)
        {

            bimModelWrapper.IsCommandExecuting = true;
            LogHelper.Log.Information($"Clear grids {bimModelWrapper.BimModel.Id}");
            var bimModelRevisionGridlinesMediator = new BimModelRevisionGridlinesMediator();
            bimModelRevisionGridlinesMediator.DeleteBimModelRevisionGridline(_companyId, _projectId, bimModelWrapper.BimModelRevisionGridlineId);
        }

        private void OnDismissFailedToAddGrids()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _failedToAddGrids);
        }

        private void OnDismissFailedToClearGrids()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _failedToClearGrids);
        }

        /// <summary>
        /// Opens the help page about grid alignment through the shell, so the link is handled by
        /// the system's default handler.
        /// </summary>
        private void OnLearnMoreClick()
        {
            var sInfo = new ProcessStartInfo("https://support.vendor.example/faq/why-arent-my-grids-aligned-in-the-models-tool")
            {
                UseShellExecute = true
            };
            Process.Start(sInfo);
        }

        /// <summary>
        /// Shows a retrying state for 500 ms, then runs the full reload, which resets the UI again
        /// and checks the network again.
        /// </summary>
        private async void OnRetryClick()
        {
            ResetUi();
            TextLine1 = Resources.Retrying;
            ShowSpinner = true;

            await Task.Delay(500);
            GridLinesReload();
        }

        private void OnUploadFail(string failedPath, string s)
        {
            // Exports are keyed by the file name, not the full path.
            ProcessExportGridsFailure(Path.GetFileName(failedPath), "OnUploadFail path - " + failedPath);
        }

        /// <summary>
        /// Records the uploaded file as a BimGridline with the document's file name, the coordinate
        /// system and the upload id. OnPostBimGridline continues the chain.
        /// </summary>
        private void OnUploadSuccess(string completedPath, string completedGuid)
        {
            var bimGridline = new BimGridline
            {
                FileName = _fileName,
                CoordinateSystem = CoordinateSystem,
                UploadUuid = completedGuid
            };

            var bimGridlinesMediator = new BimGridlinesMediator();
            bimGridlinesMediator.PostBimGridline(_companyId, _projectId, bimGridline);
        }

        /// <summary>
        /// Links the posted gridline to a model revision; the result arrives in
        /// OnPostBimModelRevisionGridline.
        /// </summary>
        private void PostBimModelRevisionGridline(long bimModelRevisionId, long bimGridlineId)
        {
            var newBimModelRevisionGridlineAssociation = new BimModelRevisionGridlineAssociation
            {
                BimModelRevisionId = bimModelRevisionId,
                BimGridlineId = bimGridlineId
            };

            var bimModelRevisionGridlinesMediator = new BimModelRevisionGridlinesMediator();
            bimModelRevisionGridlinesMediator.PostBimModelRevisionGridline(_companyId, _projectId, newBimModelRevisionGridlineAssociation);
        }

        /// <summary>
        /// Logs the message, then clears the busy flag and forgets the export when the name
        /// matches. An empty or unknown name matches nothing, and the footer error is shown either
        /// way.
        /// </summary>
        private void ProcessExportGridsFailure(string fileName, string message)
        {
            LogHelper.Log.Error(message);
            if (_currentExports.ContainsKey(fileName))
            {
                _currentExports[fileName].IsCommandExecuting = false;
                _currentExports.Remove(fileName);
            }

            PubSub.Instance.Publish(Notification.MessageAdd, _failedToAddGrids);
        }

        /// <summary>
        /// Clears both text lines, hides every status element and resets GridLinesAvailable and
        /// ModelsLoaded, so a reload or retry can set its own state.
        /// </summary>
        private void ResetUi()
        {
            TextLine1 = string.Empty;
            TextLine2 = string.Empty;
            ShowRetryButton = false;
            ShowSpinner = false;
            ShowImage = false;
            GridLinesAvailable = false;
            ModelsLoaded = false;
        }

        /// <summary>
        /// The lookup succeeds only when the returned file name equals the "&lt;guid&gt;.json" key
        /// given at upload; otherwise the export gets no further step.
        /// </summary>
        public void OnPostBimGridline(BimGridline bimGridline, bool success)
        {
            if (success)
            {
                if (_currentExports.ContainsKey(bimGridline.GridlineFile.Name))
                {
                    var wrapper = _currentExports[bimGridline.GridlineFile.Name];
                    // Links the gridline to the model's current revision as it stands when the
                    // post returns.
                    PostBimModelRevisionGridline(wrapper.BimModel.CurrentRevision.Id, bimGridline.Id);
                }
            }
            else
            {
                // A failed post may come back without its file.
                ProcessExportGridsFailure(bimGridline.GridlineFile?.Name ?? string.Empty, "OnPostBimGridline returned failure");
            }
        }

        /// <summary>
        /// Final step of an export: on success the model is shown as added, with the new link id
        /// and a cleared busy flag.
        /// </summary>
        public void OnPostBimModelRevisionGridline(BimModelRevisionGridline bimModelRevisionGridline, bool success)
        {
            // The entry is removed before checking success, so each export gets one final result. A
            // failed post may come back without its gridline.
            var fileName = bimModelRevisionGridline.BimGridline?.GridlineFile?.Name ?? string.Empty;
            _currentExports.TryGetValue(fileName, out var wrapper);
            if (wrapper != null)
            {
                _currentExports.Remove(fileName);
            }

            if (success)
            {
                if (wrapper != null)
                {
                    wrapper.IsCommandExecuting = false;
                    wrapper.BimModelRevisionGridlineId = bimModelRevisionGridline.BimModelRevisionGridlineId;
                    wrapper.IsGridlinesAdded = true;
                }
            }
            else
            {
                ProcessExportGridsFailure(fileName, "OnPostBimModelRevisionGridline returned failure");
            }
        }

        /// <summary>
        /// Used by every later request, so it should be set before the gridlines view loads.
        /// </summary>
        public void SelectCompany(long companyId)
        {
            _companyId = companyId;
        }

        public void SelectProject(long projectId)
        {
            _projectId = projectId;
        }

        /// <summary>
        /// Only the gridlines view triggers a load. This path calls LoadGrids directly, without the
        /// network check done in GridLinesReload.
        /// </summary>
        public void ViewChange(PluginView view)
        {
            if (PluginView.Gridlines == view)
            {
                LoadGrids();
            }
        }
    }

    /// <summary>
    /// Row state for one listed model. The link id is 0 when no link is known, and
    /// IsCommandExecuting is true while an add or clear is in flight. Its setters raise
    /// PropertyChanged on every assignment, even when the value is unchanged.
    /// </summary>
    public class BimModelWrapper : INotifyPropertyChanged
    {
        public BimModel BimModel { get; set; }
        public long BimModelRevisionGridlineId { get; set; }

        private bool _isGridlinesAdded;
        public bool IsGridlinesAdded
        {
            get => _isGridlinesAdded;
            set
            {
                _isGridlinesAdded = value;
                NotifyPropertyChanged(nameof(IsGridlinesAdded));
            }
        }

        private bool _isCommandExecuting;
        public bool IsCommandExecuting
        {
            get => _isCommandExecuting;
            set
            {
                _isCommandExecuting = value;
                NotifyPropertyChanged(nameof(IsCommandExecuting));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

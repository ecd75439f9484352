/*
 * Drives the pane where the user picks a drawing (optionally narrowed by drawing area) and either
 * an existing BIM level or a location plus elevation for a new level, then hands both to sheet
 * calibration. Lists come from the shared lazy loader, and results and navigation travel through
 * PubSub messages. Entering the AddSheet pane starts the loads and hooks the model selection, so
 * clicking an item fills Elevation. Each relevant setter re-runs ValidateFields, which gates Next
 * only while _currentPublishView is AddSheet. Next either posts a new level and waits for
 * OnPostBimLevel, or goes straight to AddSheetsAndCalibrate, which publishes the sheet request and
 * navigation and then calls Reset.
 */
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    public class AddSheetsViewModel : BaseViewModel, IFileNameChanged, IModelViewChange, IOnGetProjectConfiguration, IOnPostBimLevel, IOnPatchBimLevel, IOnGetBimLevels, IOnDeleteBimLevel, IViewChangePublishPane, IModelChanged
    {
        public RelayCommand AreaChange { get; }
        public RelayCommand LocationChange { get; }
        public RelayCommand CancelClick { get; }
        public RelayCommand NextClick { get; }

        /// <summary>
        /// These collections belong to the lazy loader; the constructor forwards their
        /// CollectionChanged events as property changes of this view model.
        /// </summary>
        public ObservableCollection<VeldalinDrawingArea> DrawingAreas => lazyLoader.DrawingAreas;
        public ObservableCollection<VeldalinDrawing> DrawingList => lazyLoader.DrawingList;
        public ObservableCollection<VeldalinLocation> Locations => lazyLoader.Locations;

        [ObservesLazyLoaderProperty]
        public bool LoadingBimLevels => lazyLoader.LoadingBimLevels;

        [ObservesLazyLoaderProperty]
        public bool LoadingDrawingAreas => lazyLoader.LoadingDrawingAreas;

        [ObservesLazyLoaderProperty]
        public bool LoadingDrawings => lazyLoader.LoadingDrawings;

        [ObservesLazyLoaderProperty]
        public bool LoadingLocations => lazyLoader.LoadingLocations;

        /// <summary>
        /// The footer messages are built once and reused, so a later MessageRemovePublish carries
        /// the same instance that MessageAddPublish showed.
        /// </summary>
        private readonly FooterItemViewModel _addLevelExistError;
        private readonly FooterItemViewModel _addLevelError;
        private readonly FooterItemViewModel _modelChangedMessage;
        private PublishPaneView _currentPublishView;
        private PublishPaneView _navigatedFromView;
        private bool _isPostingLevel;
        /// <summary>
        /// Set by ModelChanged only while this pane is current, checked by OnNextClick and cleared
        /// by Reset.
        /// </summary>
        private bool _modelChanged;
        private string _modelName;

        private VeldalinDrawing _drawing;
        public VeldalinDrawing Drawing
        {
            get => _drawing;
            set
            {
                // Only a different instance triggers a store and a re-validation, so assigning the
                // same drawing again does nothing.
                if (!ReferenceEquals(_drawing, value))
                {
                    SetField(ref _drawing, value);
                    ValidateFields();
                }
            }
        }

        private VeldalinDrawingArea _drawingArea;
        public VeldalinDrawingArea DrawingArea
        {
            get => _drawingArea;
            set
            {
                if (!ReferenceEquals(_drawingArea, value))
                {
                    SetField(ref _drawingArea, value);
                    ValidateFields();
                }
            }
        }

        /// <summary>
        /// Turned off while the drawing-area picker has no area chosen, as set in OnAreaChange and
        /// OnGetProjectConfiguration.
        /// </summary>
        private bool _drawingEnabled;
        public bool DrawingEnabled
        {
            get => _drawingEnabled;
            set => SetField(ref _drawingEnabled, value);
        }

        private bool _drawingAreaVisible;
        public bool DrawingAreaVisible
        {
            get => _drawingAreaVisible;
            set => SetField(ref _drawingAreaVisible, value);
        }

        /// <summary>
        /// Held in the current display units; PostLevelIfNew converts it to feet before sending,
        /// and HandleUnitsChanged rescales it when the units change.
        /// </summary>
        private double _elevation;
        public double Elevation
        {
            get => _elevation;
            set => SetField(ref _elevation, value);
        }

        private VeldalinLocation _location;
        public VeldalinLocation Location
        {
            get => _location;
            set
            {
                if (!ReferenceEquals(_location, value))
                {
                    SetField(ref _location, value);
                    ValidateFields();
                }
            }
        }

        private BimLevelItemViewModel _level;
        public BimLevelItemViewModel Level
        {
            get => _level;
            set
            {
                if (!ReferenceEquals(_level, value))
                {
                    SetField(ref _level, value);
                    ValidateFields();
                }
            }
        }

        private bool _nextButtonEnabled;
        public bool NextButtonEnabled
        {
            get => _nextButtonEnabled;
            set => SetField(ref _nextButtonEnabled, value);
        }

        private bool _nextButtonLoading;
        public bool NextButtonLoading
        {
            get => _nextButtonLoading;
            set => SetField(ref _nextButtonLoading, value);
        }

        private bool _useDrawing;
        public bool UseDrawing
        {
            get => _useDrawing;
            set
            {
                if (_useDrawing != value)
                {
                    SetField(ref _useDrawing, value);
                    ValidateFields();
                }
            }
        }

        /// <summary>
        /// Picks the branch in ValidateFields and PostLevelIfNew: true needs a chosen Level, false
        /// needs a Location that has no level yet.
        /// </summary>
        private bool _useExistingLevel;
        public bool UseExistingLevel
        {
            get => _useExistingLevel;
            set
            {
                if (_useExistingLevel != value)
                {
                    SetField(ref _useExistingLevel, value);
                    ValidateFields();
                }
            }
        }
        
        /// <summary>
        /// Holds the unit abbreviation from the last sync; HandleUnitsChanged reads this old value
        /// to compute its conversion before overwriting it.
        /// </summary>
        private string _unit;
        public string Unit { get => _unit; set => SetField(ref _unit, value); }

        /// <summary>
        /// Rebuilt by OnGetBimLevels, grown by OnPostBimLevel, and edited in place by
        /// OnPatchBimLevel and OnDeleteBimLevel.
        /// </summary>
        public ObservableCollection<BimLevelItemViewModel> BimLevelItems { get; } = new ObservableCollection<BimLevelItemViewModel>();

        public AddSheetsViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            // The pane starts in existing-level mode with the drawing picker enabled.
            UseExistingLevel = true;
            DrawingEnabled = true;

            Unit = Autodesk.Navisworks.Gui.UnitWatcher.LinearUnitAbbreviation;
            Autodesk.Navisworks.Gui.UnitWatcher.UnitsChanged += HandleUnitsChanged;
            AreaChange = new RelayCommand(_ => OnAreaChange());
            CancelClick = new RelayCommand(_ => OnCancelClick());
            LocationChange = new RelayCommand(_ => OnLocationChange());
            NextClick = new RelayCommand(_ => OnNextClick());

            _addLevelExistError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.LevelAlreadyAdded,
                ButtonText = Resources.OK,
                Action = OnAddLevelExistError
            };

            _addLevelError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorCreateLevel,
                ButtonText = Resources.Dismiss,
                Action = OnAddLevelError
            };

            // The text stays empty until OnNextClick fills it with the changed model's name.
            _modelChangedMessage = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = string.Empty,
                ButtonText = Resources.Dismiss,
                Action = OnModelChangedMessage
            };

            // Re-raising each collection as a property change makes bindings to DrawingAreas,
            // DrawingList and Locations refresh when the loader edits them.
            lazyLoader.DrawingAreas.CollectionChanged += DrawingAreas_CollectionChanged;
            lazyLoader.DrawingList.CollectionChanged += DrawingList_CollectionChanged;
            lazyLoader.Locations.CollectionChanged += Locations_CollectionChanged;
        }

        private void DrawingAreas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(DrawingAreas));
        }

        private void DrawingList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(DrawingList));
        }

        private void Locations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(Locations));
        }

        private void OnAddLevelExistError()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _addLevelExistError);
        }

        private void OnAddLevelError()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _addLevelError);
        }

        private void OnModelChangedMessage()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _modelChangedMessage);
        }

        /// <summary>
        /// The origin is recorded only when navigating to AddSheet, so Cancel and the calibration
        /// handoff can return to the pane the user came from.
        /// </summary>
        public void ModelViewChange(ModelViewChangeEventData modelViewChangeEventData)
        {
            if (modelViewChangeEventData.NavigatingTo != PublishPaneView.AddSheet) return;
            _navigatedFromView = modelViewChangeEventData.NavigatingFrom;
        }

        /// <summary>
        /// Choosing an area requests its drawings. DrawingChange turns DrawingEnabled off, and the
        /// assignment after it turns it back on, so the picker ends up enabled. Clearing the area
        /// clears Drawing, which re-validates and disables Next, and disables the picker.
        /// </summary>
        private void OnAreaChange()
        {
            if (DrawingArea != null)
            {
                DrawingChange(DrawingArea.Id);
                DrawingEnabled = true;
            }
            else
            {
                Drawing = null;
                DrawingEnabled = false;
            }
        }

        /// <summary>
        /// Shows the already-added error and disables Next when any loaded BIM level uses the
        /// chosen location; otherwise the error is withdrawn. A null Location matches nothing, so
        /// the error is removed.
        /// </summary>
        private void OnLocationChange()
        {
            bool levelAlreadyExists = false;
            foreach (var bimLevel in lazyLoader.BimLevels)
            {
                if (Location != null && bimLevel.Location.Id == Location.Id)
                {
                    levelAlreadyExists = true;
                    break;
                }

            }

            if (levelAlreadyExists)
            {
                PubSub.Instance.Publish(Notification.MessageAddPublish, _addLevelExistError);
                NextButtonEnabled = false;
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageRemovePublish, _addLevelExistError);
            }

        }

        /// <summary>
        /// Sets the loader's drawings-loading flag and asks the mediator for the drawings of this
        /// area in the bound BIM file's company and project.
        /// </summary>
        private void DrawingChange(long areaId)
        {
            lazyLoader.LoadingDrawings = true;

            var drawingsMediator = new DrawingsMediator();
            drawingsMediator.GetDrawings(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, areaId);

            DrawingEnabled = false;
        }
        
        /// <summary>
        /// Entering AddSheet refreshes the unit label and starts lazy loads of locations and
        /// levels. It also loads either areas or the flat drawing list, as the project
        /// configuration decides. The handler is removed before the selection is cleared, so the
        /// Clear does not fire it. Then it is added back once, so repeated entries never stack
        /// duplicate handlers. Leaving the pane detaches it.
        /// </summary>
        public void ViewChangePublishPane(PublishPaneView paneView)
        {
            _currentPublishView = paneView;
            if (paneView == PublishPaneView.AddSheet)
            {
                Unit = Autodesk.Navisworks.Gui.UnitWatcher.LinearUnitAbbreviation;

                lazyLoader.LazyLoadLocations();
                lazyLoader.LazyLoadBimLevels();
                if (DrawingAreaVisible)
                {
                    lazyLoader.LazyLoadDrawingAreas();
                }
                else
                {
                    lazyLoader.LazyLoadDrawings();
                }

                Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value = Autodesk.Navisworks.Api.Tool.Select;
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.Changed -= CurrentSelectionChanged;
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.Clear();

                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.Changed += CurrentSelectionChanged;
            }
            else
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.Changed -= CurrentSelectionChanged;
            }
        }

        /// <summary>
        /// Elevation becomes the top Z of the first selected item's bounding box, scaled from file
        /// units to display units. For example, with a factor of 0.3048 a top at 10 gives 3.048. An
        /// empty selection leaves Elevation unchanged.
        /// </summary>
        private void CurrentSelectionChanged(object sender, EventArgs e)
        {
            if (!Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.IsEmpty)
            {
                var convertFactor = Autodesk.Navisworks.Api.UnitConversion.ScaleFactor(
                    Autodesk.Navisworks.Gui.UnitWatcher.LinearFileUnits,
                    Autodesk.Navisworks.Gui.UnitWatcher.LinearDisplayUnits);

                var bounds = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.SelectedItems.First.BoundingBox();

                Elevation = bounds.Max.Z * convertFactor;
            }
        }

        /// <summary>
        /// Next needs a drawing plus a valid level choice. With UseExistingLevel, Level must be
        /// set. Otherwise Location must be set and unused by any loaded level: a location already
        /// carrying a level keeps Next disabled even with a drawing chosen.
        /// </summary>
        private void ValidateFields()
        {
            if (_currentPublishView != PublishPaneView.AddSheet) return;

            bool locationValid = UseExistingLevel ? Level != null : Location != null && !LocationHasLevel();

            NextButtonEnabled = Drawing != null && locationValid;
        }

        /// <summary>
        /// Reads Location.Id for every level, so it is called only behind the Location null check
        /// in ValidateFields.
        /// </summary>
        private bool LocationHasLevel()
        {
            foreach (var bimLevel in lazyLoader.BimLevels)
            {
                if (bimLevel.Location.Id == Location.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the form before navigating back to the pane recorded by ModelViewChange.
        /// </summary>
        private void OnCancelClick()
        {
            Reset();

            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView);
        }

        /// <summary>
        /// The setters above still re-validate while the view is AddSheet. Switching
        /// _currentPublishView to Models afterwards stops later setter calls from touching
        /// NextButtonEnabled until the pane is entered again. Level and the mode flags keep their
        /// values.
        /// </summary>
        private void Reset()
        {
            Elevation = 0;
            Drawing = null;
            DrawingArea = null;
            Location = null;
            _currentPublishView = PublishPaneView.Models;
            NextButtonLoading = false;
            NextButtonEnabled = false;
            _modelChanged = false;
        }
        /// <summary>
        /// A model change seen while on this pane aborts the flow: the message names the model, and
        /// the pane cancels back to its origin. Otherwise Next is disabled and the spinner shown
        /// before the level step starts.
        /// </summary>
        private void OnNextClick()
        {
            if(_modelChanged)
            {
                _modelChangedMessage.Message = $"{_modelName} {Resources.ModelDeletedMessage}";
                PubSub.Instance.Publish(Notification.MessageAddPublish, _modelChangedMessage);
                OnCancelClick();

                return;
            }

            NextButtonEnabled = false;
            NextButtonLoading = true;

            PostLevelIfNew();
        }

        /// <summary>
        /// In new-level mode the elevation is converted from display units to feet. For example,
        /// with display units in meters the factor is about 3.28, so 3 becomes about 9.84. The
        /// level is then posted for the chosen location, and the flow continues in OnPostBimLevel.
        /// In existing-level mode it moves straight on.
        /// </summary>
        private void PostLevelIfNew()
        {
            _logger.Verbose("Starting AddSheets PostLevelIfNew");

            if (!UseExistingLevel)
            {
                
                var unitFactor = Autodesk.Navisworks.Api.UnitConversion.ScaleFactor(Autodesk.Navisworks.Gui.UnitWatcher.LinearDisplayUnits, Autodesk.Navisworks.Api.Units.Feet);

                var bimLevel = new BimLevel()
                {
                    BimFileId = lazyLoader.BimFile.Id,
                    Elevation = Elevation * unitFactor,
                    LocationId = _location.Id
                };
                
                // This flag lets OnPostBimLevel move on to AddSheetsAndCalibrate only for a post started here,
                // so a posted-level callback from elsewhere adds the item without advancing the
                // flow.
                _isPostingLevel = true;
                var bimLevelsMediator = new BimLevelsMediator();
                bimLevelsMediator.PostBimLevel(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, bimLevel);
            }
            else
            {
                AddSheetsAndCalibrate();
            }
        }

        /// <summary>
        /// Failure clears the posting flag and loading state and shows the create-level error.
        /// Success builds an item from the returned level's location name and id and makes it the
        /// current Level, which re-validates. It also adds the item to BimLevelItems.
        /// </summary>
        public void OnPostBimLevel(BimLevel bimLevel, bool success)
        {
            if (!success)
            {
                _isPostingLevel = false;
                NextButtonLoading = false;
                NextButtonEnabled = false;
                PubSub.Instance.Publish(Notification.MessageAddPublish, _addLevelError);
                return;
            }

            Level = new BimLevelItemViewModel
            {
                Name = bimLevel.Location.Name,
                Id = bimLevel.Id,
            };
            BimLevelItems.Add(Level);

            if (_isPostingLevel)
            {
                _isPostingLevel = false;
                AddSheetsAndCalibrate();
            }
        }

        /// <summary>
        /// Uses the full cached level whose id matches Level. When lazyLoader.BimLevels has none,
        /// it falls back to a level carrying only the id. It then publishes the sheet request,
        /// switches to the calibrate pane, and passes on the original origin so calibration can
        /// return there. Reset comes last, so the values above are read before they are cleared.
        /// </summary>
        private void AddSheetsAndCalibrate()
        {
            _logger.Verbose("Starting AddSheets AddSheetsAndCalibrate");

            BimLevel level = GetBimLevelFromBimLevelItems();
            if (level == null)
            {
                level = new BimLevel
                {
                    Id = Level.Id
                };
            }

            PubSub.Instance.Publish(Notification.AddSheets, Drawing, level);
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.CalibrateSheet);
            PubSub.Instance.Publish(Notification.ModelViewChange, new ModelViewChangeEventData
            {
                NavigatingTo = PublishPaneView.CalibrateSheet,
                NavigatingFrom = _navigatedFromView
            });
            Reset();
        }

        /// <summary>
        /// A linear search by id over the loader's levels. Level must be non-null here, and null
        /// means no loaded level matches.
        /// </summary>
        private BimLevel GetBimLevelFromBimLevelItems()
        {
            foreach (var level in lazyLoader.BimLevels)
            {
                if(level.Id == Level.Id)
                {
                    return level;
                }
            }

            return null;
        }

        /// <summary>
        /// When the project lists drawings by area, the area picker is shown and the drawing picker
        /// disabled until an area is chosen. A failed fetch leaves both as they were.
        /// </summary>
        public void OnGetProjectConfiguration(VeldalinProjectConfiguration config, bool success)
        {
            if (!success) return;

            DrawingAreaVisible = config.DrawingsByArea;
            if (DrawingAreaVisible)
            {
                DrawingEnabled = false;
            }
        }

        /// <summary>
        /// A new file name clears any half-filled form.
        /// </summary>
        public void FileNameChanged()
        {
            Reset();
        }

        /// <summary>
        /// The matching item is swapped for a new instance instead of being edited, so the
        /// collection raises a replace and bindings pick up the new name. Only the first match is
        /// replaced.
        /// </summary>
        public void OnPatchBimLevel(BimLevel bimLevel, bool success)
        {
            if (!success) return;
            for (int i = 0; i < BimLevelItems.Count; i++)
            {
                if (BimLevelItems[i].Id == bimLevel.Id)
                {
                    BimLevelItems[i] = new BimLevelItemViewModel
                    {
                        Name = bimLevel.Location.Name,
                        Id = bimLevel.Id,
                    };
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch whatever the success flag, clearing first so repeated
        /// fetches do not duplicate items.
        /// </summary>
        public void OnGetBimLevels(BimLevel[] bimLevels, bool success)
        {
            BimLevelItems.Clear();
            foreach (var bimLevel in bimLevels)
            {
                BimLevelItems.Add(new BimLevelItemViewModel
                {
                    Name = bimLevel.Location.Name,
                    Id = bimLevel.Id
                });
            }
        }

        /// <summary>
        /// Removes only the first item with the id, whatever the success flag.
        /// </summary>
        public void OnDeleteBimLevel(long levelId, bool success)
        {
            for (int i = 0; i < BimLevelItems.Count; i++)
            {
                if (BimLevelItems[i].Id == levelId)
                {
                    BimLevelItems.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Changes are tracked only while this pane is current, so OnNextClick can refuse to
        /// continue with a model that changed mid-form.
        /// </summary>
        public void ModelChanged(string name)
        {
            if (_currentPublishView == PublishPaneView.AddSheet)
            {
                _modelChanged = true;
                _modelName = name;
            }
        }

        /// <summary>
        /// The factor runs from the previous unit in Unit to the new display units, so Unit must
        /// still hold the old abbreviation here. For example, a factor of 0.3048 turns an elevation
        /// of 10 into 3.048.
        /// </summary>
        private void HandleUnitsChanged(object sender, EventArgs e)
        {
            var convertFactor = Autodesk.Navisworks.Api.UnitConversion.ScaleFactor(UnitConverter.UnitFromAbbreviation(Unit), Autodesk.Navisworks.Gui.UnitWatcher.LinearDisplayUnits);

            Unit = Autodesk.Navisworks.Gui.UnitWatcher.LinearUnitAbbreviation;
            Elevation *= convertFactor;
        }
    }
}

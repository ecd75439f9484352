namespace Veldalin.Vdc.Navisworks.ViewModelsSettings
{
    using Attributes;
    using Autodesk.Navisworks.Api;
    using Autodesk.Navisworks.Gui;
    using Helpers;
    using Mediators;
    using Veldalin.Vdc.Navisworks.ViewModels;
    using Veldalin.Vdc.Utilities;
    using Veldalin.Vdc.Utilities.VeldalinApiObjects;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Controls;
    using Veldalin.Vdc.Utilities.Logging;

    /// <summary>
    /// The Add Level Settings Pane's ViewModel which handles changing Units, Getting Locations, and Validating Duplicate Elevations on a file
    /// </summary>
    public class AddLevelViewModel : BaseViewModel, IViewChangeSettingsPane, IOnGetLocations
    {
        /// <summary>
        /// Gets the collection of Locations to display in the Combobox.
        /// </summary>
        public ObservableCollection<VeldalinLocation> Locations => lazyLoader.Locations;

        /// <summary>
        /// Gets a value indicating whether the Locations endpoint is loading.
        /// </summary>
        [ObservesLazyLoaderProperty]
        public bool LoadingLocations => lazyLoader.LoadingLocations;
        
        /// <summary>
        /// Gets or sets the currently selected VeldalinLocation.
        /// </summary>
        public VeldalinLocation Location
        {
            get => location;

            set
            {
                if (location != value)
                {
                    this.SetField(ref location, value);
                    // The Add Level button is enabled only while a location is chosen.
                    DoneButtonEnabled = !(location == null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the entered elevation from the text field.
        /// </summary>
        public double Elevation
        {
            get => elevation;
            set => this.SetField(ref elevation, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the Add Level button is enabled.
        /// </summary>
        public bool DoneButtonEnabled
        {
            get => doneButtonEnabled;
            set => this.SetField(ref doneButtonEnabled, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the Locations endpoint is loading.
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set => this.SetField(ref isLoading, value);
        }

        /// <summary>
        /// Gets or sets a useless field necessary for embedding the View within Navisworks context menu control.
        /// </summary>
        public ComboBoxItem MenuItemSelected { get => null; set => OnMenuItemSelected(value); }

        /// <summary>
        /// Gets or sets the Unit for the text field
        /// </summary>
        public string Unit
        {
            get => unit;
            set => this.SetField(ref unit, value);
        }

        /// <summary>
        /// The command to be called when the "Add Level" button is pressed.
        /// </summary>
        public RelayCommand DoneClick { get; }

        /// <summary>
        /// The command to be called when the "Cancel" button is pressed.
        /// </summary>
        public RelayCommand CancelClick { get; }

        /// <summary>
        /// The command to be called when the Location combobox is changed.
        /// Calls validation of duplicate elevations.
        /// </summary>
        public RelayCommand LocationChange { get; }

        /// <summary>
        /// Name of the combo box item that triggers a reload of locations.
        /// </summary>
        private const string ForceRefresh = "ForceRefresh";
        private readonly FooterItemViewModel addDuplicateError;
        private readonly FooterItemViewModel addLevelError;
        private readonly FooterItemViewModel refreshLoading;
        private VeldalinLocation location;
        private double elevation;
        private bool doneButtonEnabled;
        private bool isLoading;
        private string unit;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddLevelViewModel"/> class.
        /// </summary>
        /// <param name="lazyLoader">The Lazy Loader to publish requests and responses to the Veldalin API.</param>
        /// <param name="logger">The Veldalin Logger to record events.</param>
        public AddLevelViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            DoneClick = new RelayCommand(_ => OnDoneClick());
            CancelClick = new RelayCommand(_ => OnCancelClick());
            LocationChange = new RelayCommand(_ => OnLocationChange());

            // The unit is read once at construction and then kept current through UnitsChanged.
            Unit = UnitWatcher.LinearUnitAbbreviation;
            UnitWatcher.UnitsChanged += HandleUnitsChanged;

            addDuplicateError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Utilities.Properties.Resources.LevelAlreadyAdded,
                ButtonText = Utilities.Properties.Resources.OK,
                Action = OnAddDuplicateError,
            };

            // This error carries the same text as the duplicate error, so the footer shows only
            // one of the two at a time.
            addLevelError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Utilities.Properties.Resources.LevelAlreadyAdded,
                ButtonText = Utilities.Properties.Resources.OK,
                Action = OnAddLevelError,
            };

            refreshLoading = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Load,
                Message = Utilities.Properties.Resources.Updating,
            };

            // Locations passes straight through to the loader's collection, so the binding is told
            // to refresh whenever that collection changes.
            lazyLoader.Locations.CollectionChanged += HandleLocationsCollectionChanged;
        }

        private void OnDoneClick()
        {
            // Elevation is held in display units and is converted to feet before posting. Example:
            // 3.048 entered in metres with a scale of about 3.2808 gives 10 feet.
            var scale = UnitConversion.ScaleFactor(UnitWatcher.LinearDisplayUnits, Units.Feet);
            var bimLevel = new BimLevel
            {
                Elevation = Elevation * scale,
                LocationId = location.Id,
                BimFileId = lazyLoader.BimFile.Id,
            };

            // The level is posted and the pane switches to Settings straight away; the view does
            // not wait for the post to succeed.
            var mediator = new BimLevelsMediator();
            mediator.PostBimLevel(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, bimLevel);

            // View Change Settings
            PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Settings);
        }

        private void OnLocationChange()
        {
            var hasDuplicate = false;

            foreach (var level in lazyLoader.BimLevels)
            {
                // A location already used by a level in this file counts as a duplicate. With no
                // location chosen nothing matches, and the error is cleared.
                if (Location != null && level.Location.Id == Location.Id)
                {
                    hasDuplicate = true;
                    break;
                }
            }

            if (hasDuplicate)
            {
                PubSub.Instance.Publish(Notification.MessageAddSettings, addDuplicateError);
                // Turning the button off here keeps a duplicate level from being posted. Choosing
                // another location sets it again through the Location setter.
                DoneButtonEnabled = false;
                return;
            }

            PubSub.Instance.Publish(Notification.MessageRemoveSettings, addDuplicateError);
        }

        private void OnCancelClick()
        {
            Reset();
            PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Settings);
        }

        /// <summary>
        /// Changes the view within the Settings page.
        /// </summary>
        /// <param name="paneView">The View to change the current View to.</param>
        public void ViewChangeSettingsPane(SettingsPaneView paneView)
        {
            if (paneView == SettingsPaneView.AddLevel)
            {
                // Each time the pane opens it starts from a zero elevation and no location.
                Reset();
                Unit = Autodesk.Navisworks.Gui.UnitWatcher.LinearUnitAbbreviation;

                // Set to Select tool
                Application.ActiveDocument.Tool.Value = Tool.Select;

                // Clear the selection
                Application.ActiveDocument.CurrentSelection.Changed -= HandleCurrentSelectionChanged;
                // The handler is detached before the selection is cleared, so clearing does not
                // fire it. Reattaching afterwards means it is attached only once, however often
                // the pane opens.
                Application.ActiveDocument.CurrentSelection.Clear();

                // Update the change when the selection changes
                Application.ActiveDocument.CurrentSelection.Changed += HandleCurrentSelectionChanged;
            }
            else
            {
                // Leaving the pane detaches the handler, so later selections elsewhere do not
                // change the elevation.
                Application.ActiveDocument.CurrentSelection.Changed -= HandleCurrentSelectionChanged;
            }
        }

        private void OnAddDuplicateError()
        {
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, addDuplicateError);
        }

        private void OnAddLevelError()
        {
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, addLevelError);
        }

        private void Reset()
        {
            Elevation = 0.0;
            Location = null;
        }

        private void HandleCurrentSelectionChanged(object sender, EventArgs e)
        {
            // If there is a selection
            if (!Application.ActiveDocument.CurrentSelection.IsEmpty)
            {
                var scale = UnitConversion.ScaleFactor(UnitWatcher.LinearFileUnits, UnitWatcher.LinearDisplayUnits);
                // Only the first selected item is used. Its top, the highest Z of its bounding
                // box, becomes the elevation, converted from file units to display units.
                var bounds = Application.ActiveDocument.CurrentSelection.SelectedItems.First.BoundingBox();
                Elevation = bounds.Max.Z * scale;
            }
        }

        private void HandleUnitsChanged(object sender, EventArgs e)
        {
            // The scale is taken from the previous unit before Unit is overwritten, so the entered
            // value keeps the same length. Example: 10 ft becomes about 3.048 m.
            var scale = UnitConversion.ScaleFactor(UnitConverter.UnitFromAbbreviation(Unit), UnitWatcher.LinearDisplayUnits);
            Unit = UnitWatcher.LinearUnitAbbreviation;
            Elevation *= scale;
        }

        private void HandleLocationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(Locations));
        }

        private void OnMenuItemSelected(ComboBoxItem item)
        {
            // Only the ForceRefresh item acts; other items are ignored. A null item throws here.
            if (item.Name == ForceRefresh)
            {
                PubSub.Instance.Publish(Notification.MessageAddSettings, refreshLoading);
                // The list is cleared before reloading so that the fresh results replace the old
                // ones instead of being added to them.
                lazyLoader.ClearLocations();
                lazyLoader.LazyLoadLocations();
            }
        }

        public void OnGetLocations(VeldalinLocation[] locations, bool success)
        {
            // The loading notice is removed whether or not the fetch succeeded, so it never stays
            // on screen after a failed load.
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, refreshLoading);
        }
    }
}

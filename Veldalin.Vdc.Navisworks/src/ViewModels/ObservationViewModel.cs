/*
 * Backs a form that turns the current coordination issue into an observation. Opening the
 * observation view starts lazy loads of types, assignees, locations and trades, then copies the
 * issue's location, title, description, viewpoint snapshots and attachments into the form. Each
 * input is a ConfigurableFieldProperty whose active flag comes from the field set for the selected
 * observation type's category. Changing the type, or the field sets themselves, re-applies that
 * configuration, and each field's IsValid change re-raises FormIsValid. Create publishes the
 * observation and a switch to the list view over PubSub, then clears the form; Back only clears
 * and switches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.FieldSets;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    /// <summary>
    /// Receives view changes through IViewChange and the project configuration through
    /// IOnGetProjectConfiguration; lazyLoader and _logger come from BaseViewModel.
    /// </summary>
    public class ObservationViewModel : BaseViewModel, ISubscriber, IOnGetProjectConfiguration, IViewChange
    {
        /// <summary>
        /// Category key used to pick the initial observation type and as the fallback when no
        /// selected type supplies a category key.
        /// </summary>
        private const string DEFAULT_OBSERVATION_TYPE_CATEGORY = "work_to_complete";

        private readonly IConfigurableFieldSetsManager _configurableFieldSetsManager;

        /// <summary>
        /// Stored so ClearFields can restore the project's privacy default; it stays false until
        /// OnGetProjectConfiguration receives a non-null configuration.
        /// </summary>
        private bool _isPrivateByDefault = false;

        public RelayCommand AddAttachmentClick { get; }

        public RelayCommand BackClick { get; }

        public RelayCommand CreateClick { get; }

        public RelayCommand DeleteAttachmentClick { get; }

        /// <summary>
        /// These collections pass straight through to the lazy loader, and the constructor
        /// re-raises each property name whenever the loader's collection changes.
        /// </summary>
        public ObservableCollection<VeldalinLocation> Locations => lazyLoader.Locations;

        public ObservableCollection<VeldalinObservationAssignee> ObservationAssignees => lazyLoader.ObservationAssignees;

        public ObservableCollection<VeldalinObservationType> ObservationTypes => lazyLoader.ObservationTypes;

        public ObservableCollection<VeldalinTrade> Trades => lazyLoader.Trades;

        [ObservesLazyLoaderProperty] public bool LoadingLocations => lazyLoader.LoadingLocations;

        [ObservesLazyLoaderProperty] public bool LoadingObservationAssignees => lazyLoader.LoadingObservationAssignees;

        [ObservesLazyLoaderProperty] public bool LoadingObservationTypes => lazyLoader.LoadingObservationTypes;

        [ObservesLazyLoaderProperty] public bool LoadingTrades => lazyLoader.LoadingTrades;

        ConfigurableFieldProperty<VeldalinObservationAssignee> _assignee;
        public ConfigurableFieldProperty<VeldalinObservationAssignee> Assignee
        {
            get => _assignee;
            set => SetField(ref _assignee, value);
        }

        ConfigurableFieldProperty<string> _description;
        public ConfigurableFieldProperty<string> Description
        {
            get => _description;
            set => SetField(ref _description, value);
        }

        public ObservableCollection<VeldalinObservationAttachment> Attachments { get; } = new();

        /// <summary>
        /// True only when all seven fields report valid. It holds no state, so it is refreshed by
        /// the IsValid handlers wired in SetupConfigurableFields, not by a setter.
        /// </summary>
        public bool FormIsValid => Assignee.IsValid
                                   && Description.IsValid
                                   && IsPrivate.IsValid
                                   && Location.IsValid
                                   && Title.IsValid
                                   && Trade.IsValid
                                   && Type.IsValid;

        ConfigurableFieldProperty<bool> _isPrivate;
        public ConfigurableFieldProperty<bool> IsPrivate
        {
            get => _isPrivate;
            set => SetField(ref _isPrivate, value);
        }

        ConfigurableFieldProperty<VeldalinLocation> _location;
        public ConfigurableFieldProperty<VeldalinLocation> Location
        {
            get => _location;
            set => SetField(ref _location, value);
        }

        ConfigurableFieldProperty<string> _title;
        public ConfigurableFieldProperty<string> Title
        {
            get => _title;
            set => SetField(ref _title, value);
        }

        ConfigurableFieldProperty<VeldalinTrade> _trade;
        public ConfigurableFieldProperty<VeldalinTrade> Trade
        {
            get => _trade;
            set => SetField(ref _trade, value);
        }

        ConfigurableFieldProperty<VeldalinObservationType> _type;
        public ConfigurableFieldProperty<VeldalinObservationType> Type
        {
            get => _type;
            set => SetField(ref _type, value);
        }

        public ObservationViewModel(
            ILazyLoader lazyLoader,
            IVeldalinLogger logger,
            IConfigurableFieldSetsManager configurableFieldSetsManager) : base(lazyLoader, logger)
        {
            _configurableFieldSetsManager = configurableFieldSetsManager;
            // The fields are built first because the collection handlers hooked below and the
            // commands read Type, Title and the other properties.
            SetupConfigurableFields();

            AddAttachmentClick = new RelayCommand(_ => OnAddAttachmentClick());
            BackClick = new RelayCommand(_ => OnBackClick());
            CreateClick = new RelayCommand(_ => OnCreateClick());
            // The command parameter is cast directly, so it must be the attachment to remove.
            DeleteAttachmentClick =
                new RelayCommand(param => OnDeleteAttachmentClick((VeldalinObservationAttachment) param));

            // Hooking the loader's collections means a load that fills them later still refreshes
            // the bindings; for observation types it also selects the default type.
            lazyLoader.Locations.CollectionChanged += Locations_CollectionChanged;
            lazyLoader.ObservationAssignees.CollectionChanged += ObservationAssignees_CollectionChanged;
            lazyLoader.ObservationTypes.CollectionChanged += ObservationTypes_CollectionChanged;
            lazyLoader.Trades.CollectionChanged += Trades_CollectionChanged;
        }

        #region Event Handlers

        void Locations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(Locations));
        }

        void ObservationAssignees_CollectionChanged(object send, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(ObservationAssignees));
        }

        void ObservationTypes_CollectionChanged(object send, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Takes the first loaded type whose category key is "work_to_complete"; when none
            // matches, Type keeps its current value. Setting Type.Value raises its Value change,
            // which makes UpdateConfigurableFields switch to that category's field set.
            var defaultType = lazyLoader.ObservationTypes.FirstOrDefault(type => type.CategoryKey.Equals(DEFAULT_OBSERVATION_TYPE_CATEGORY));
            if (defaultType != null)
            {
                Type.Value = defaultType;
            }

            NotifyPropertyChanged(nameof(ObservationTypes));
        }

        void Trades_CollectionChanged(object send, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(Trades));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the issue into the form. The location is matched by Id against whatever Locations
        /// holds at call time, so an unfilled list selects nothing; with duplicate Ids the last
        /// match wins.
        /// </summary>
        public void SetupIssue(CoordinationIssue issue)
        {
            foreach (var location in lazyLoader.Locations)
            {
                if (location.Id == issue.Location?.Id)
                {
                    Location.Value = location;
                }
            }

            Attachments.Clear();
            // Title and description are read from lazyLoader.CurrentIssue; a null or empty
            // description leaves the Description field's current value untouched.
            Title.Value = lazyLoader.CurrentIssue.Title;
            if (!string.IsNullOrEmpty(lazyLoader.CurrentIssue.Description))
            {
                Description.Value = lazyLoader.CurrentIssue.Description;
            }

            // One try covers both loops, so an exception on any item stops the copy, keeps the
            // attachments already added and is logged.
            try
            {
                foreach (var snapshot in issue.Viewpoints)
                {
                    // Each item gets a local path in the settings temp folder named after the
                    // file, alongside its remote Url; no file is written here. Two items with the
                    // same name map to the same path.
                    var path = Path.Combine(SettingsHelper.GetTempPath(), snapshot.Snapshot.Name);
                    Attachments.Add(new VeldalinObservationAttachment
                    {
                        Url = snapshot.Snapshot.Url,
                        Path = path,
                        Name = snapshot.Snapshot.Name,
                    });
                }

                foreach (var attachment in issue.Attachments)
                {
                    var path = Path.Combine(SettingsHelper.GetTempPath(), attachment.Name);
                    Attachments.Add(new VeldalinObservationAttachment
                    {
                        Url = attachment.Url,
                        Path = path,
                        Name = attachment.Name,
                    });
                }
            }
            catch (Exception e)
            {
                _logger.Error("Could not download snapshot image data for Observation attachments:", e);
            }
        }

        /// <summary>
        /// Only the Observation view triggers work; every other view is ignored. The four lazy
        /// loads are started before SetupIssue, which reads the collections as they stand at that
        /// moment.
        /// </summary>
        public void ViewChange(PluginView view)
        {
            if (view.Equals(PluginView.Observation))
            {
                lazyLoader.LazyLoadObservationTypes();
                lazyLoader.LazyLoadObservationAssignees();
                lazyLoader.LazyLoadLocations();
                lazyLoader.LazyLoadTrades();

                SetupIssue(lazyLoader.CurrentIssue);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Adds a local file picked by the user; such attachments carry a Path and Name but no Url,
        /// unlike those copied from the issue. Cancelling the dialog adds nothing.
        /// </summary>
        void OnAddAttachmentClick()
        {
            var fileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
            };

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                Attachments.Add(new VeldalinObservationAttachment
                {
                    Path = fileDialog.FileName,
                    Name = Path.GetFileName(fileDialog.FileName),
                });
            }
        }

        /// <summary>
        /// Removing an attachment that is not in the collection changes nothing, since
        /// ObservableCollection.Remove just returns false.
        /// </summary>
        void OnDeleteAttachmentClick(VeldalinObservationAttachment attachment)
        {
            Attachments.Remove(attachment);
        }

        /// <summary>
        /// The success flag is not consulted; a null configuration leaves both the stored default
        /// and the current IsPrivate value unchanged.
        /// </summary>
        public void OnGetProjectConfiguration(VeldalinProjectConfiguration config, bool success)
        {
            if (config == null)
            {
                return;
            }

            _isPrivateByDefault = config.ObservationsPrivateByDefault;
            // Applied immediately as well, so an open form shows the default without waiting for
            // ClearFields.
            IsPrivate.Value = _isPrivateByDefault;
        }

        void OnBackClick()
        {
            // Clears before switching so the form is empty when the observation view is next
            // opened.
            ClearFields();
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
        }

        void OnCreateClick()
        {
            _logger.Debug($"Creating Observation: {Title}");
            // Unset reference fields become null Ids and unset text becomes an empty string.
            // ToArray copies the attachments into a new array, so the later ClearFields does not
            // empty the published list. The origin ties the observation to the current issue's Id.
            var observation = new VeldalinObservation
            {
                AssigneeId = Assignee.Value?.Id,
                Description = Description.Value ?? string.Empty,
                IsPersonal = IsPrivate.Value,
                LocationId = Location.Value?.Id,
                Name = Title.Value ?? string.Empty,
                TradeId = Trade.Value?.Id,
                TypeId = Type.Value?.Id,
                Attachments = Attachments.ToArray(),
                Origin = new VeldalinObservationOriginCI(lazyLoader.CurrentIssue.Id),
            };

            // The post notification goes out before the view change; this method checks no result
            // from either publish.
            PubSub.Instance.Publish(Notification.PostObservation, observation);
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);

            // Clearing after publishing is safe for the sent object because its values were
            // already copied out of the fields.
            ClearFields();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Type is not reset, so the selected observation type and the field configuration derived
        /// from it carry over to the next observation.
        /// </summary>
        void ClearFields()
        {
            Attachments.Clear();
            Title.ResetValue();
            Description.ResetValue();
            Location.ResetValue();
            Trade.ResetValue();
            Assignee.ResetValue();
            IsPrivate.ResetValue();
            // Set explicitly because the IsPrivate field was built before any project
            // configuration arrived.
            IsPrivate.Value = _isPrivateByDefault;
        }

        /// <summary>
        /// Builds all seven fields from the default category's field set; each isActive comes from
        /// a flag in that set and each validator decides the field's IsValid. If the manager throws
        /// KeyNotFoundException, the error is logged and no field or handler is created.
        /// </summary>
        void SetupConfigurableFields()
        {
            // Shared by six fields: it reacts only to IsValid changes and turns them into a
            // FormIsValid notification.
            void onIsValidChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(ConfigurableFieldProperty.IsValid))
                {
                    NotifyPropertyChanged(nameof(FormIsValid));
                }
            }

            try
            {
                var fieldSet = _configurableFieldSetsManager.GetObservationFields(DEFAULT_OBSERVATION_TYPE_CATEGORY);

                Assignee = new ConfigurableFieldProperty<VeldalinObservationAssignee>(
                    isActive: fieldSet.AssigneeId,
                    falseValue: new VeldalinObservationAssignee(),
                    validator: new VeldalinObservationAssigneeHasActualIdValidator());

                Description = new ConfigurableFieldProperty<string>(
                    isActive: fieldSet.Description,
                    falseValue: string.Empty,
                    validator: new StringNotEmptyValueValidator());

                // The value passed as falseValue is read here, during construction, when
                // _isPrivateByDefault is still false.
                IsPrivate = new ConfigurableFieldProperty<bool>(
                    isActive: fieldSet.Personal,
                    falseValue: _isPrivateByDefault,
                    validator: new ObjectNotNullValidator<bool>());

                Location = new ConfigurableFieldProperty<VeldalinLocation>(
                    isActive: fieldSet.LocationId,
                    falseValue: new VeldalinLocation(),
                    validator: new VeldalinLocationHasActualIdValidator());

                Title = new ConfigurableFieldProperty<string>(
                    isActive: fieldSet.Name,
                    falseValue: string.Empty,
                    validator: new StringNotEmptyValueValidator());

                Trade = new ConfigurableFieldProperty<VeldalinTrade>(
                    isActive: fieldSet.TradeId,
                    falseValue: new VeldalinTrade(),
                    validator: new VeldalinTradeHasActualIdValidator());

                Type = new ConfigurableFieldProperty<VeldalinObservationType>(
                    isActive: fieldSet.TypeId,
                    falseValue: new VeldalinObservationType(),
                    validator: new VeldalinObservationTypeHasActualIdValidator());

                Assignee.PropertyChanged += onIsValidChanged;
                Description.PropertyChanged += onIsValidChanged;
                IsPrivate.PropertyChanged += onIsValidChanged;
                Location.PropertyChanged += onIsValidChanged;
                Title.PropertyChanged += onIsValidChanged;
                Trade.PropertyChanged += onIsValidChanged;

                // Type gets its own handler because a change of its Value must also move the other
                // fields to the field set of the newly chosen type's category.
                Type.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(ConfigurableFieldProperty.IsValid))
                    {
                        NotifyPropertyChanged(nameof(FormIsValid));
                    }
                    else if (e.PropertyName == nameof(ConfigurableFieldProperty<VeldalinObservationType>.Value))
                    {
                        UpdateConfigurableFields();
                    }
                };

                // When the manager's field sets change, the current type's configuration is
                // re-applied.
                _configurableFieldSetsManager.ConfigurableFieldSetsChanged += (sender, e) => UpdateConfigurableFields();
            }
            catch (KeyNotFoundException ekey)
            {
                _logger.Error(ekey, ekey.Message);
            }
        }

        void UpdateConfigurableFields()
        {
            try
            {
                // Uses the selected type's category, falling back to the default when no type or
                // key is set. An unknown category raises KeyNotFoundException before any
                // UpdateField call, so the error is logged and every field stays as it was.
                var fieldSet = _configurableFieldSetsManager.GetObservationFields(Type?.Value?.CategoryKey ?? DEFAULT_OBSERVATION_TYPE_CATEGORY);
                Assignee.UpdateField(fieldSet.AssigneeId);
                Description.UpdateField(fieldSet.Description);
                IsPrivate.UpdateField(fieldSet.Personal);
                Location.UpdateField(fieldSet.LocationId);
                Title.UpdateField(fieldSet.Name);
                Trade.UpdateField(fieldSet.TradeId);
                // Type is included, so its own active flag also follows the category's set.
                Type.UpdateField(fieldSet.TypeId);
            }
            catch (KeyNotFoundException ekey)
            {
                _logger.Error(ekey, ekey.Message);
            }
        }

        #endregion
    }
}

using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    /// <summary>
    /// Bim model item view model
    /// </summary>
    public sealed class BimModelItemViewModel : BindableBase
    {
        /// <summary>
        /// Each field is written only through SetField, so bindings are notified on change; writing
        /// a field directly would leave the pane showing stale values.
        /// </summary>
        private BimModel _bimModel;
        private bool _isVisible;
        private DateTime _lastPublishedDateTime;
        private string _snapshotPath;
        private string _status;
        private string _title;

        /// <summary>
        /// Gets or sets the bim model
        /// </summary>
        public BimModel BimModel
        {
            get => _bimModel;
            // The item keeps the BimModel reference as given, so edits made through another holder
            // of the same object show up here without a change notification.
            set => SetField(ref _bimModel, value, nameof(BimModel));
        }

        /// <summary>
        /// Gets or sets if the user can view the model
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetField(ref _isVisible, value, nameof(IsVisible));
        }

        /// <summary>
        /// Gets or sets the last published date
        /// </summary>
        public DateTime LastPublishedDateTime
        {
            get => _lastPublishedDateTime;
            // DateTime is a value type, so an unset item holds DateTime.MinValue rather than null.
            set => SetField(ref _lastPublishedDateTime, value, nameof(LastPublishedDateTime));
        }

        /// <summary>
        /// Gets or sets the bim model snapshot url
        /// </summary>
        public string SnapshotPath
        {
            get => _snapshotPath;
            set => SetField(ref _snapshotPath, value, nameof(SnapshotPath));
        }

        /// <summary>
        /// Gets or sets the status of the model
        /// </summary>
        public string Status
        {
            get => _status;
            set => SetField(ref _status, value, nameof(Status));
        }

        /// <summary>
        /// Gets or sets the title of the bim model
        /// </summary>
        public string Title
        {
            get => _title;
            set => SetField(ref _title, value, nameof(Title));
        }
    }
}

using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    /// <summary>
    /// Bim model process item view model
    /// </summary>
    public sealed class BimModelProcessItemViewModel : BindableBase
    {
        /// <summary>
        /// The ids are plain longs, so an item that has not been given an extraction or model id
        /// reads as zero, not as missing.
        /// </summary>
        private long _bimFileExtractionId;
        private long _bimModelId;
        private string _message;
        /// <summary>
        /// Progress is stored exactly as given; nothing here clamps it to a range, so callers
        /// decide its scale.
        /// </summary>
        private int _progress;
        private string _snapshotPath;
        private string _status;
        private string _title;
        /// <summary>
        /// Version is held as a string and is not parsed, so any text the caller sets is shown
        /// unchanged.
        /// </summary>
        private string _version;


        /// <summary>
        /// Gets or sets the bim file extraction id
        /// </summary>
        public long BimFileExtractionId
        {
            get => _bimFileExtractionId;
            // SetField receives the property name through nameof, so renaming a property keeps the
            // raised change name in step with it.
            set => SetField(ref _bimFileExtractionId, value, nameof(BimFileExtractionId));
        }

        /// <summary>
        /// Gets or sets the bim model id
        /// </summary>
        public long BimModelId
        {
            get => _bimModelId;
            set => SetField(ref _bimModelId, value, nameof(BimModelId));
        }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        public string Message
        {
            get => _message;
            set => SetField(ref _message, value, nameof(Message));
        }

        /// <summary>
        /// Gets or sets the progress
        /// </summary>
        public int Progress
        {
            get => _progress;
            set => SetField(ref _progress, value, nameof(Progress));
        }

        /// <summary>
        /// Gets or sets the snapshot path
        /// </summary>
        public string SnapshotPath
        {
            get => _snapshotPath;
            set => SetField(ref _snapshotPath, value, nameof(SnapshotPath));
        }

        /// <summary>
        /// Gets or sets the status
        /// </summary>
        public string Status
        {
            get => _status;
            set => SetField(ref _status, value, nameof(Status));
        }

        /// <summary>
        /// Gets or sets the title
        /// </summary>
        public string Title
        {
            get => _title;
            set => SetField(ref _title, value, nameof(Title));
        }

        /// <summary>
        /// Gets or sets the revision
        /// </summary>
        public string Version
        {
            get => _version;
            set => SetField(ref _version, value, nameof(Version));
        }
    }
}

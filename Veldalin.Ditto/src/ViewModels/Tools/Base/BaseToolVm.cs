using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Veldalin.Ditto.ViewModels.Tools.Base
{
    /// <summary>
    /// Base class for a selectable extract tool; it matches API tools by ToolEngineName and tracks
    /// download results.
    /// </summary>
    public abstract class BaseToolVm : BaseVm
    {
        private string _toolEngineName;
        private string _name;
        private long _toolTypeId;
        private int _itemCount;
        private string _toolDirectory;
        private bool _isExtracted;
        private int _successCount;
        private bool _isSelected;

        protected BaseToolVm()
        {
            Options = new ObservableCollection<OptionVm>();
            // Subscribed before any subclass adds options, so options added later start enabled to
            // match the tool's selection.
            Options.CollectionChanged += OnOptionsCollectionChanged;
            //Default
            IsSelected = false;
        }

        public virtual bool SupportsTool(string toolEngineName)
        {
            return ToolEngineName == toolEngineName;
        }

        public virtual bool ToolRequiresClone() => false;

        /// <summary>
        /// Subclasses that return true from ToolRequiresClone must override this method.
        /// </summary>
        public virtual BaseToolVm Clone(string toolEngineName, string displayName)
        {
            throw new System.InvalidOperationException("Cannot clone a Tool VM that does not require cloning");
        }

        /// <summary>
        /// Gets/sets the Tool engine name.
        /// </summary>
        public string ToolEngineName
        {
            get => _toolEngineName;
            set => SetProperty(ref _toolEngineName, value);
        }

        /// <summary>
        /// Gets/sets the display name of the tool.
        /// This does not need to correspond to anything specific
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Gets/sets the type ID of the tool. This is independent
        /// of whatever Veldalin API Tool type ID maps to this tool.
        /// </summary>
        public long ToolTypeId
        {
            get => _toolTypeId;
            set => SetProperty(ref _toolTypeId, value);
        }

        /// <summary>
        /// Gets/sets the number of items expected to be downoaded by this view model
        /// </summary>
        public int ItemCount
        {
            get => _itemCount;
            // Each of the three result values raises IsDownloadFailed, because it is derived from
            // them.
            set { if (SetProperty(ref _itemCount, value)) OnPropertyChanged(nameof(IsDownloadFailed)); }
        }

        /// <summary>
        /// Gets the directory in which this tool's files should be placed
        /// </summary>
        public string ToolDirectory
        {
            get => _toolDirectory;
            protected set => SetProperty(ref _toolDirectory, value);
        }

        /// <summary>
        /// Gets/sets whether or not the tool has been run/extracted or not
        /// </summary>
        public bool IsExtracted
        {
            get => _isExtracted;
            set {  if (SetProperty(ref _isExtracted, value)) OnPropertyChanged(nameof(IsDownloadFailed)); }
        }

        /// <summary>
        /// Gets/sets the number of items successfully downloaded by the tool
        /// </summary>
        public int SuccessCount
        {
            get => _successCount;
            set { if (SetProperty(ref _successCount, value)) OnPropertyChanged(nameof(IsDownloadFailed)); }
        }

        /// <summary>
        /// Gets whether the item was run, but any items failed to download
        /// </summary>
        public bool IsDownloadFailed => IsExtracted && SuccessCount != ItemCount;

        /// <summary>
        /// Gets whether or not the user has selected this option in the user interface
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if(SetProperty(ref _isSelected, value))
                {
                    // Options follow the tool's selection and enabled state, so deselecting a tool
                    // turns off and disables its options.
                    foreach (OptionVm option in Options)
                    {
                        option.IsEnabled = value;
                        option.IsSelected = value;
                    }
                }
            }
        }

        public ObservableCollection<OptionVm> Options { get; }

        private void OnOptionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool isSelected = IsSelected;
            // NewItems is null for Reset and Remove actions, so clearing or removing options
            // throws here.
            foreach (OptionVm newItem in e.NewItems)
                newItem.IsEnabled = isSelected;
        }
    }
}

/*
 * Bindable state for one snapshot slot: its position, whether it can be cleared or created,
 * whether it is active, and its file path.
 */
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public class SnapshotViewModel : BindableBase
    {
        private bool _canClear;
        private bool _canCreate;
        private bool _isActive;
        private string _path;

        /// <summary>
        /// Index raises no change notification, so a bound view does not see later changes to it.
        /// </summary>
        public int Index { get; set; }

        public bool CanClear
        {
            get => _canClear;
            set => SetField(ref _canClear, value);
        }

        public bool CanCreate
        {
            get => _canCreate;
            set => SetField(ref _canCreate, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetField(ref _isActive, value);
        }

        /// <summary>
        /// Raises the notification itself on every assignment, equal value or not, instead of going
        /// through SetField.
        /// </summary>
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                NotifyPropertyChanged(nameof(Path));
            }
        }
    }
}

/*
 * Holds one named, selectable tool option; BaseToolVm enables and selects its options together
 * with the tool itself.
 */
namespace Veldalin.Ditto.ViewModels.Tools.Base
{
    public class OptionVm : BaseVm
    {
        private string _name;
        private bool _isSelected;
        private bool _isEnabled;

        /// <summary>
        /// Only this constructor starts selected; OptionVm(name) starts unselected, and all start
        /// disabled until the owning tool enables them.
        /// </summary>
        public OptionVm()
        {
            _isSelected = true;
        }

        public OptionVm(string name)
        {
            _name = name;
        }
        
        public OptionVm(string name, bool isSelected)
            : this(name)
        {
            _isSelected = isSelected;
        }

        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public bool IsEnabled { get => _isEnabled; set => SetProperty(ref _isEnabled, value); }
    }
}

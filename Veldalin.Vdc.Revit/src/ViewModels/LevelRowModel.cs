/*
 * Bindable row for one Revit level, holding the Level element, its display name and an active
 * flag.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace Veldalin.Vdc.Revit.ViewModels
{
    /// <summary>
    /// Every setter raises PropertyChanged on each assignment, even when the value has not changed,
    /// so bindings are notified of every set.
    /// </summary>
    public class LevelRowModel : INotifyPropertyChanged
    {
        private bool _isActive;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                NotifyPropertyChanged(nameof(IsActive));
            }
        }

        private Level _level;

        public Level Level
        {
            get => _level;
            set
            {
                _level = value;
                NotifyPropertyChanged(nameof(Level));
            }
        }

        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

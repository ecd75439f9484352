/*
 * Provides property-change notification for view models: SetProperty stores a value and raises
 * PropertyChanged only when it differs, then reports whether it changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Veldalin.Ditto.ViewModels
{
    public class BaseVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals tolerates nulls, so null over null or 5 over 5 returns false and
            // raises nothing.
            if (object.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}

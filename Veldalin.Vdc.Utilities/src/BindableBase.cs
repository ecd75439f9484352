using System.Collections.Generic;

namespace Veldalin.Vdc.Utilities
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides a common base class for implementing the observer pattern for WPF dependency properties.
    /// </summary>
    public class BindableBase : INotifyPropertyChanged
	{
		/// <summary>
		/// The event to be raised when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Notifies interested observers of any changes to a property value, using the specified property name.
		/// </summary>
		/// <param name="propertyName">The name of the property whose value has changed.</param>
		protected void NotifyPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Sets the value of a private field, and invokes the associated notification (if provided) if the field 
		/// is determined to have changed. An equality comparison is performed when determining if a field has changed.
		/// </summary>
		/// <typeparam name="T">The type of the private field.</typeparam>
		/// <param name="backingField">The private field to set.</param>
		/// <param name="value">The new value of the field.</param>
		/// <param name="propertyName">The name of the property whose value has changed.</param>
		/// <param name="onChanged">The callback to invoke, if provided, if the field's value has changed.</param>
		public void SetField<T>(ref T backingField, T value, [CallerMemberName] string propertyName = null, Action<T> onChanged = null)
		{
		    if (!EqualityComparer<T>.Default.Equals(backingField, value))
			{
				backingField = value;
				this.NotifyPropertyChanged(propertyName);
				onChanged?.Invoke(value);
			}
		}
	}
}

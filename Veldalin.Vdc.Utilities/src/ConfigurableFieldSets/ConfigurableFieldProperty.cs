/*
 * Pairs a field definition's visibility, name and required flag with a typed value, and raises
 * change notifications so bound views can show, hide and validate the field. The non-generic base
 * keeps the flags and derives IsValid and Visibility from them. The generic class adds the value,
 * its default and a validator. Because IsValid and Visibility are computed, each setter they
 * depend on announces them through the SetField callback.
 */
using System.Windows;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public class ConfigurableFieldProperty<T> : ConfigurableFieldProperty
	{
		#region Private Fields

		/// <summary>
		/// Starting value, and the value ResetValue restores.
		/// </summary>
		private readonly T _defaultValue;
		private readonly IValueValidator<T> _fieldValidator;
		private T _value;

		#endregion

		#region Constructors

		public ConfigurableFieldProperty(ConfigurableFieldSetField isActive, T falseValue, IValueValidator<T> validator)
		{
			_defaultValue = falseValue;
			_fieldValidator = validator;
			_value = _defaultValue;

			IsVisible = isActive.Visible;
			Name = isActive.Name;
			Required = isActive.Required;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The validator runs only for an enabled, required field, so a disabled required field
		/// with an empty value still counts as valid.
		/// </summary>
		public override bool IsValid => IsDisabled || !Required || _fieldValidator.IsValid(Value);

		public T Value
		{
			get => _value;
			set => SetField(ref _value, value, nameof(Value), _ => NotifyPropertyChanged(nameof(IsValid)));
		}

		#endregion

		#region Public Methods

		public void DisableField()
		{
			IsDisabled = true;
		}

		public void EnableField()
		{
			IsDisabled = false;
		}

		public void ResetValue()
		{
			Value = _defaultValue;
		}

		/// <summary>
		/// Refreshes the flags from a new definition and leaves Value as it is.
		/// </summary>
		public virtual void UpdateField(ConfigurableFieldSetField field)
		{
			IsVisible = field.Visible;
			Name = field.Name;
			Required = field.Required;
		}

		#endregion
	}

	public abstract class ConfigurableFieldProperty : BindableBase
	{
		#region Private Fields

		private bool _isDisabled;
		private bool _isVisible;
		private string _name;
		private bool _required;

		#endregion

		#region Public Properties

		public bool IsDisabled
		{
			get => _isDisabled;
			protected set => SetField(ref _isDisabled, value, nameof(IsDisabled),
				_ =>
				        {
					        NotifyPropertyChanged(nameof(IsValid));
					        NotifyPropertyChanged(nameof(Visibility));
				        });
		}

		public virtual bool IsValid => IsDisabled || !Required;

		public bool IsVisible
		{
			get => _isVisible;
			protected set => SetField(ref _isVisible, value, nameof(IsVisible),
				_ => NotifyPropertyChanged(nameof(Visibility)));
		}

		public string Name
		{
			get => _name;
			protected set => SetField(ref _name, value, nameof(Name));
		}

		public bool Required
		{
			get => _required;
			protected set => SetField(ref _required, value, nameof(Required), _ => NotifyPropertyChanged(nameof(IsValid)));
		}

		/// <summary>
		/// Collapsed if either flag hides the field; IsVisible true with IsDisabled true still
		/// gives Collapsed.
		/// </summary>
		public Visibility Visibility => IsDisabled || !IsVisible ? Visibility.Collapsed : Visibility.Visible;

		#endregion
	}
}

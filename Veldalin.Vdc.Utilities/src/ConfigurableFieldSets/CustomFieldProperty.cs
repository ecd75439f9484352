/*
 * Adds a display label, taken from the field definition, to a typed configurable field property.
 * The label is set at construction. It is refreshed after the base flags whenever UpdateField
 * receives a new definition, so label and flags stay in step.
 */
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public abstract class CustomFieldProperty<T> : ConfigurableFieldProperty<T>
	{
		#region Private Fields

		private string _label;

		#endregion

		#region Constructors

		public CustomFieldProperty(ConfigurableFieldSetField field, T defaultValue, IValueValidator<T> fieldValidator) : base(field, defaultValue, fieldValidator)
		{
			Label = field.Label;
		}

		#endregion

		#region Public Properties

		public string Label
		{
			get => _label;
			set => SetField(ref _label, value, nameof(Label));
		}

		#endregion

		#region Public Methods

		public override void UpdateField(ConfigurableFieldSetField field)
		{
			base.UpdateField(field);
			Label = field.Label;
		}

		#endregion
	}
}

/*
 * Custom field with a bool value; label handling and validation come from CustomFieldProperty,
 * which receives the field, default and validator unchanged.
 */
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public class CustomCheckboxProperty : CustomFieldProperty<bool>
	{
		#region Constructors

		public CustomCheckboxProperty(ConfigurableFieldSetField field, bool defaultValue, IValueValidator<bool> fieldValidator) : base(field, defaultValue, fieldValidator)
		{
		}

		#endregion
	}
}

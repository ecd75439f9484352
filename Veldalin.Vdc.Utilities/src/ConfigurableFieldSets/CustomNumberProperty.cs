/*
 * Custom field with a decimal value; label handling and validation come from CustomFieldProperty,
 * which receives the field, default and validator unchanged.
 */
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public class CustomNumberProperty : CustomFieldProperty<decimal>
	{
		#region Constructors

		public CustomNumberProperty(ConfigurableFieldSetField field, decimal defaultValue, IValueValidator<decimal> fieldValidator) : base(field, defaultValue, fieldValidator)
		{
		}

		#endregion
	}
}

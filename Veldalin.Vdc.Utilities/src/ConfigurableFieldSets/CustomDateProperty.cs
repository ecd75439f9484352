/*
 * Custom field with a DateTime value; label handling and validation come from CustomFieldProperty,
 * which receives the field, default and validator unchanged.
 */
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public class CustomDateProperty : CustomFieldProperty<DateTime>
	{
		#region Constructors

		public CustomDateProperty(ConfigurableFieldSetField field, DateTime defaultValue, IValueValidator<DateTime> fieldValidator) : base(field, defaultValue, fieldValidator)
		{
		}

		#endregion
	}
}

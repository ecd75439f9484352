/*
 * Custom field with a string value; label handling and validation come from CustomFieldProperty,
 * which receives the field, default and validator unchanged.
 */
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public class CustomRichTextProperty : CustomFieldProperty<string>
	{
		#region Constructors

		public CustomRichTextProperty(ConfigurableFieldSetField field, string defaultValue, IValueValidator<string> fieldValidator) : base(field, defaultValue, fieldValidator)
		{
		}

		#endregion
	}
}

/*
 * Looks up a field in a field set by name, returning null rather than throwing when no entry has
 * that name.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public static class ConfigurableFieldSetExtensions
	{
		#region Public Methods

		public static ConfigurableFieldSetField GetField(this ConfigurableFieldSet fieldSet, string fieldName)
		{
			return fieldSet.Fields.ContainsKey(fieldName) ? fieldSet.Fields[fieldName] : null;
		}
	}

	#endregion
}

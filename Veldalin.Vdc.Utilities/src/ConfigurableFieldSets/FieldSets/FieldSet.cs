/*
 * Base for typed field sets. When built from a ConfigurableFieldSet, it copies the id and category
 * and collects every field whose key begins with the custom-field prefix into CustomFields, in the
 * dictionary's enumeration order.
 */
using System.Collections.Generic;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.FieldSets
{
	public abstract class FieldSet
	{
		#region Private Fields

		private const string CUSTOM_FIELD_PREFIX = "custom_field_";

		#endregion

		#region Constructors

		public FieldSet()
		{
			
		}

		protected FieldSet(ConfigurableFieldSet fieldSet)
		{
			Id = fieldSet.Id;
			Category = fieldSet.Category;
			foreach (var field in fieldSet.Fields)
			{
				if (!field.Key.StartsWith(CUSTOM_FIELD_PREFIX))
					continue;
				CustomFields.Add(field.Value);
			}
		}

		#endregion

		#region Public Properties

		public string Category { get; }
		public List<ConfigurableFieldSetField> CustomFields { get; } = new List<ConfigurableFieldSetField>();
		public long? Id { get; }

		#endregion
	}
}

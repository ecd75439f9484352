/*
 * String-valued custom field that also exposes its definition's list of values, sorted by
 * Position, as an observable collection for binding.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets
{
	public class CustomMultiSelectProperty : CustomFieldProperty<string>
	{
		#region Constructors

		public CustomMultiSelectProperty(ConfigurableFieldSetField field, string defaultValue, IValueValidator<string> fieldValidator) : base(field, defaultValue,fieldValidator)
		{
			Values = new ObservableCollection<ConfigurableFieldSetFieldValue>(field.ListOfValues.OrderBy(x => x.Position));
		}

		#endregion

		#region Public Properties

		public ObservableCollection<ConfigurableFieldSetFieldValue> Values { get; }

		#endregion

		#region Public Methods

		public override void UpdateField(ConfigurableFieldSetField field)
		{
			base.UpdateField(field);
			// The collection is cleared and refilled rather than replaced, because Values is
			// get-only; bindings to it see the new items through its change notifications.
			Values.Clear();
			foreach (var value in field.ListOfValues.OrderBy(x => x.Position))
			{
				Values.Add(value);
			}
		}

		#endregion
	}
}

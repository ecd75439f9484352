/*
 * Valid only for a non-null location whose Id is above zero; null gives false through the lifted
 * comparison.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators
{
	public class VeldalinLocationHasActualIdValidator : IValueValidator<VeldalinLocation>
	{
		#region Public Methods

		public bool IsValid(VeldalinLocation value)
		{
			return value?.Id > 0;
		}

		#endregion
	}
}

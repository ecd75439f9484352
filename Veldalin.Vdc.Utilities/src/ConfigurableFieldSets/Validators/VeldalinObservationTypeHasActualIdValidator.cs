/*
 * Valid only for a non-null type whose Id is above zero; null yields false through the lifted
 * comparison.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators
{
	public class VeldalinObservationTypeHasActualIdValidator : IValueValidator<VeldalinObservationType>
	{
		public bool IsValid(VeldalinObservationType value)
		{
			return value?.Id > 0;
		}
	}
}

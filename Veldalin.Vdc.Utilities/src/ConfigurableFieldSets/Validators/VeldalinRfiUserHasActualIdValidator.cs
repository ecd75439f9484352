/*
 * Valid only for a non-null user whose Id is above zero; a null value yields false.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators
{
	public class VeldalinRfiUserHasActualIdValidator : IValueValidator<VeldalinRfiUser>
	{
		public bool IsValid(VeldalinRfiUser value)
		{
			return value?.Id > 0;
		}
	}
}

/*
 * Valid only for a non-null trade whose Id is above zero; a null value yields false.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators
{
	public class VeldalinTradeHasActualIdValidator : IValueValidator<VeldalinTrade>
	{
		public bool IsValid(VeldalinTrade value)
		{
			return value?.Id > 0;
		}
	}
}

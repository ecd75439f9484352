/*
 * Valid only for a non-null assignee whose Id is above zero; null yields false through the lifted
 * comparison.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators
{
	public class VeldalinObservationAssigneeHasActualIdValidator : IValueValidator<VeldalinObservationAssignee>
	{
		public bool IsValid(VeldalinObservationAssignee value)
		{
			return value?.Id > 0;
		}
	}
}

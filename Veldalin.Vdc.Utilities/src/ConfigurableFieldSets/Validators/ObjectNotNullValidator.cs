/*
 * Treats any non-null value as valid, so non-nullable value types always pass.
 */
namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators
{
	public class ObjectNotNullValidator<T> : IValueValidator<T>
	{
		public bool IsValid(T value)
		{
			return value != null;
		}
	}
}

/*
 * Rejects null, empty and whitespace-only strings; for example, "  " is invalid.
 */
namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators
{
	public class StringNotEmptyValueValidator : IValueValidator<string>
	{
		public bool IsValid(string value)
		{
			return !string.IsNullOrWhiteSpace(value);
		}
	}
}

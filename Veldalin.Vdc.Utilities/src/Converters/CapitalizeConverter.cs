/*
 * Binding converter that title-cases text with fixed en-US rules, whatever culture the binding
 * passes in. A string array becomes a lazy sequence of title-cased strings, and null becomes an
 * empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Veldalin.Vdc.Utilities.Converters
{
	internal class CapitalizeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var textInfo = new CultureInfo("en-US", false).TextInfo;

			if (value is string[] valueStrings)
			{
				return valueStrings.Select(x => textInfo.ToTitleCase(x));
			}

			var myValue = value == null ? string.Empty : (string)value;

			// ToTitleCase leaves words already in all capitals as they are; for example, "NASA
			// report" becomes "NASA Report".
			return textInfo.ToTitleCase(myValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The edited text goes back as typed; title casing is for display only.
			return value;
		}
	}
}

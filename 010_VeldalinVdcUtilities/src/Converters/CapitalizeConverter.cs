using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Veldalin.Vdc.Utilities.Converters
{
	internal class CapitalizeConverter : IValueConverter
	{
		private string _originalValue;
		private string[] _originalValues;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A fixed en-US culture keeps title casing the same whatever UI culture the binding
			// passes in.
			var textInfo = new CultureInfo("en-US", false).TextInfo;

			if (value is string[] valueStrings)
			{
				_originalValues = valueStrings;

				return valueStrings.Select(x => textInfo.ToTitleCase(x));
			}

			// The last input is kept so that ConvertBack hands back the text as it was before
			// casing, not the title-cased text.
			_originalValue = (string)value;
			var myValue = value == null ? string.Empty : (string)value;

			return textInfo.ToTitleCase(myValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is string[])
			{
				return _originalValues ?? value;
			}

			return _originalValue ?? value;
		}
	}
}

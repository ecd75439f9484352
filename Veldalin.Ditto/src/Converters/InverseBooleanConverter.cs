/*
 * Negates a bool in both binding directions, so one converter serves two-way bindings. A null
 * value gives DependencyProperty.UnsetValue, which WPF treats as no value produced. Any value that
 * is not a bool throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Veldalin.Ditto.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;

            return _TryInvertAsBoolean(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;

            return _TryInvertAsBoolean(value);
        }

        #endregion // IValueConverter Members

        #region Private Helpers

        private bool _TryInvertAsBoolean(object input)
        {
            if (input == null)
                return true;

            if (input is bool)
                return !(bool)input;

            // Non-bool input, such as the string "true", is rejected and not parsed.
            throw new ArgumentException();
        }

        #endregion // Private Helpers
    }
}

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Veldalin.Vdc.Navisworks.Views
{
    /// <summary>
    /// Indents a tree row (import viewpoints, drawings, view folders) by its tier.
    /// </summary>
    public class TierIndent : IValueConverter
    {
        public static readonly TierIndent Instance = new TierIndent();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => new Thickness(value is int tier ? tier * 16 : 0, 0, 0, 0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>
    /// Shows an active row or an applied filter in bold.
    /// </summary>
    public class BoldWhenTrue : IValueConverter
    {
        public static readonly BoldWhenTrue Instance = new BoldWhenTrue();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? FontWeights.Bold : FontWeights.Normal;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}

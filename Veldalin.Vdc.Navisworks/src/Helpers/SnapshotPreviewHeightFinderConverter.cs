/*
 * Turns a container width into a preview height for a row of four thumbnails, capped at 71.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Veldalin.Vdc.Navisworks.Helpers
{
	public class SnapshotPreviewHeightFinderConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				const double aspectRatio = 0.5494505494505495;
				const int margin = 8;
				const int padding = 14;
				// The width is truncated to an integer, and a null or zero width gives 0.
				var containerWidth = (int)Math.Truncate((double)value);
				if (containerWidth == 0)
				{
					return 0;
				}
				var columns = 4;
				var totalMargin = margin * (columns - 1);
				// For example, a width of 400 gives (400 - 24 - 14) / 4 = 90.5, times the ratio,
				// about 49.7. A width of 600 gives about 77.2, which is capped to 71.
				var heightFromAspectRatio =
					((containerWidth - totalMargin - padding) / (double)columns) * aspectRatio;
				const int unmodifiedContainerMaxHeight = 71;

				return Math.Min(heightFromAspectRatio, unmodifiedContainerMaxHeight);
			}
			return 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException("Two way conversion is not supported.");
		}
	}
}

/*
 * Turns a DateTime into a localized phrase about how long ago it was, built from resource format
 * strings. Other values pass through unchanged, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Utilities.Converters
{
	public class ElapsedTimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is DateTime dt)
			{
				// ToLocalTime treats an Unspecified kind as UTC and keeps a Local value, so the
				// difference is taken in local time.
				var ts = DateTime.Now - dt.ToLocalTime();
				// Checks run from the largest unit down and use the component, not the total. For
				// example, 1 day 5 hours gives the one-day phrase, and 2 hours 59 minutes gives 2
				// hours.
				if (ts.Days == 1)
					return string.Format(Resources.DayAgo, ts.Days);
				if (ts.Days > 0)
					return string.Format(Resources.DaysAgo, ts.Days);
				if (ts.Hours == 1)
					return string.Format(Resources.HourAgo, ts.Hours);
				if (ts.Hours > 0)
					return string.Format(Resources.HoursAgo, ts.Hours);
				if (ts.Minutes == 1)
					return string.Format(Resources.MinuteAgo, ts.Minutes);
				if (ts.Minutes > 0)
					return string.Format(Resources.MinutesAgo, ts.Minutes);
				if (ts.Seconds == 1)
					return string.Format(Resources.SecondAgo, ts.Seconds);
				if (ts.Seconds > 0)
					return string.Format(Resources.SecondsAgo, ts.Seconds);
				// Reached for under one second or for a future time, where every component is zero
				// or negative.
				return Resources.MomentsAgo;
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException("Two way conversion is not supported.");
		}
	}
}

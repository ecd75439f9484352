// Stand-in for the Navisworks host's display-unit watcher (Autodesk.Navisworks.Gui.UnitWatcher).
using System;
using System.Globalization;
using Autodesk.Navisworks.Api;

namespace Autodesk.Navisworks.Gui
{
    /// <summary>The units lengths are shown in, and the active document's own units.</summary>
    public static class UnitWatcher
    {
        private static Units? _displayUnits;

        public static event EventHandler UnitsChanged;

        /// <summary>The units the user chose for showing lengths; the document's units until set.</summary>
        public static Units LinearDisplayUnits
        {
            get => _displayUnits ?? LinearFileUnits;
            set
            {
                _displayUnits = value;
                UnitsChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        public static Units LinearFileUnits => Application.ActiveDocument.Units;

        public static string LinearUnitAbbreviation => Abbreviation(LinearDisplayUnits);

        /// <summary>The value (in display units) with up to four decimals and the unit abbreviation.</summary>
        public static string LinearDisplayValueToString(double value) =>
            Math.Round(value, 4).ToString("0.####", CultureInfo.InvariantCulture) + " " + LinearUnitAbbreviation;

        /// <summary>Reads a number written by <see cref="LinearDisplayValueToString"/>, with or without the unit.</summary>
        public static double StringToLinearDisplayValue(string text)
        {
            var number = (text ?? string.Empty).Trim();
            var abbreviation = LinearUnitAbbreviation;
            if (number.EndsWith(abbreviation, StringComparison.Ordinal))
                number = number.Substring(0, number.Length - abbreviation.Length).Trim();
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Abbreviation(Units units)
        {
            switch (units)
            {
                case Units.Meters: return "m";
                case Units.Centimeters: return "cm";
                case Units.Millimeters: return "mm";
                case Units.Feet: return "ft";
                case Units.Inches: return "in";
                case Units.Yards: return "yd";
                case Units.Kilometers: return "km";
                case Units.Miles: return "mi";
                case Units.Micrometers: return "um";
                case Units.Mils: return "mil";
                case Units.Microinches: return "uin";
                default: return string.Empty;
            }
        }
    }
}

/*
 * Turns the user's Navisworks length display settings into formatted strings. SetDisplayUnit
 * copies three raw option values from the current user's registry into the shared static unitSet.
 * GetFractionNumber, GetDecimalPlace and GetEnumDisplayUnit then map those raw strings to numbers
 * and a DisplayUnit, returning defaults of 8, 4 and Meters until SetDisplayUnit has found the key.
 * The mixed-unit formatters take a value in the active document's units, convert it with
 * UnitConvert into the largest unit shown, and split off whole parts while carrying the remainder
 * down. Leftover inches become a fraction reduced with GreatestCommonDivider.
 */
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Utilities.Logging;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace Veldalin.Vdc.Navisworks.Helpers
{
  public static class UnitConverter
  {
    /// <summary>
    /// Holds raw registry strings, overwritten in place by SetDisplayUnit. The starting "0" values
    /// match no precision or decimal-place case and hit the "0" entry of displayUnitDic.
    /// </summary>
    private static readonly Dictionary<UnitParam, string> unitSet = new Dictionary<UnitParam, string>
    {
      { UnitParam.LinearFormat, "0" },
      { UnitParam.FractionalPrecision, "0" },
      { UnitParam.DecimalPlaces, "0" },
    };

    /// <summary>
    /// Keys must equal the registry's linear_format text exactly, including case and spacing; any
    /// value not listed makes GetEnumDisplayUnit fall back to Meters.
    /// </summary>
    private static readonly Dictionary<string, DisplayUnit> displayUnitDic = new Dictionary<string, DisplayUnit>
    {
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:0Kilometers", DisplayUnit.Kilometers },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:1Meters", DisplayUnit.Meters },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:2Centimeters", DisplayUnit.Centimeters },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:3Millimeters", DisplayUnit.Milimeters },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:4Micrometers", DisplayUnit.Micrometers },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:5Miles", DisplayUnit.Miles },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:6Miles, Yards, Feet, Inches Fractions", DisplayUnit.MilesYardsFeetInchesFraction },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:7Yards", DisplayUnit.Yards },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:8Yards, Feet, Inches Fractions", DisplayUnit.YardsFeetInchesFraction },
      { "8 36:RoamerGUI_OptionsUnitsLinearFormat:9Feet", DisplayUnit.Feet },
      { "8 37:RoamerGUI_OptionsUnitsLinearFormat:10Feet and Inches", DisplayUnit.FeetInches },
      { "8 37:RoamerGUI_OptionsUnitsLinearFormat:11Feet and Inches Fractions", DisplayUnit.FeetInchesFraction },
      { "8 37:RoamerGUI_OptionsUnitsLinearFormat:12Inches", DisplayUnit.Inches },
      { "8 37:RoamerGUI_OptionsUnitsLinearFormat:13Inches Fractions", DisplayUnit.InchesFractions },
      { "8 37:RoamerGUI_OptionsUnitsLinearFormat:14Mils", DisplayUnit.Mils },
      { "8 37:RoamerGUI_OptionsUnitsLinearFormat:15MicroInches", DisplayUnit.MicroInches },
      { "0", DisplayUnit.Meters },
    };

    /// <summary>
    /// Returns the denominator for fraction display by exact match on the stored
    /// fractional_precision text; any unmatched text, including the starting "0", yields 8.
    /// </summary>
    public static int GetFractionNumber()
    {
      string value = unitSet[UnitParam.FractionalPrecision];

      return value switch
      {
        "8 24:LcOaFrationalPrecision:01/2" => 2,
        "8 24:LcOaFrationalPrecision:11/4" => 4,
        "8 24:LcOaFrationalPrecision:21/8" => 8,
        "8 24:LcOaFrationalPrecision:31/16" => 16,
        "8 24:LcOaFrationalPrecision:41/32" => 32,
        "8 24:LcOaFrationalPrecision:51/64" => 64,
        "8 24:LcOaFrationalPrecision:61/128" => 128,
        "8 24:LcOaFrationalPrecision:71/256" => 256,
        _ => 8,
      };
    }

    /// <summary>
    /// Only the exact strings listed map to 0–4 places; anything else, including the starting "0",
    /// gives 4.
    /// </summary>
    public static int GetDecimalPlace()
    {
      string value = unitSet[UnitParam.DecimalPlaces];

      return value switch
      {
        "2 0" => 0,
        "2 1" => 1,
        "2 2" => 2,
        "2 3" => 3,
        "2 4" => 4,
        _ => 4,
      };
    }

    /// <summary>
    /// The patterns have no anchors and match the product name followed by a space and digits.
    /// Manage is tested first, and a name that matches neither pattern still maps to the Manage key
    /// name.
    /// </summary>
    public static string GetProductNameInRegistry(string productName)
    {
      if (Regex.Match(productName, @"Autodesk Navisworks Manage [0-9]+").Success)
      {
        return "Navisworks Manage x64";
      }
      else if (Regex.Match(productName, @"Autodesk Navisworks Simulate [0-9]+").Success)
      {
        return "Navisworks Simulate x64";
      }

      return "Navisworks Manage x64";
    }

    public static DisplayUnit GetEnumDisplayUnit()
    {
      return displayUnitDic.ContainsKey(unitSet[UnitParam.LinearFormat]) ?
          displayUnitDic[unitSet[UnitParam.LinearFormat]] : DisplayUnit.Meters;
    }

    /// <summary>
    /// Matching is case-sensitive. Both the μ forms and the ASCII "um" and "uin" spellings are
    /// accepted, and any other text, null included, returns Feet.
    /// </summary>
    public static Units UnitFromAbbreviation(string abbv)
    {
      switch (abbv)
      {
        case UnitAbbreviations.Meters:
          return Units.Meters;
        case UnitAbbreviations.Centimeters:
          return Units.Centimeters;
        case UnitAbbreviations.Millimeters:
          return Units.Millimeters;
        case UnitAbbreviations.Feet:
          return Units.Feet;
        case UnitAbbreviations.Inches:
          return Units.Inches;
        case UnitAbbreviations.Yards:
          return Units.Yards;
        case UnitAbbreviations.Kilometers:
          return Units.Kilometers;
        case UnitAbbreviations.Miles:
          return Units.Miles;
        case UnitAbbreviations.Micrometers:
          return Units.Micrometers;
        case "um":
          return Units.Micrometers;
        case UnitAbbreviations.Mils:
          return Units.Mils;
        case UnitAbbreviations.Microinches:
          return Units.Microinches;
        case "uin":
          return Units.Microinches;
        default:
          return Units.Feet;
      }
    }

    /// <summary>
    /// The target unit comes before the source unit in the parameters. The value is multiplied by
    /// ScaleFactor(source, target), raised to pow for areas and volumes. For example, feet to
    /// inches is 12, so pow 2 turns 1 square foot into 144 square inches.
    /// </summary>
    public static double UnitConvert(double value, Units targetunit, Units sourceunit, int pow = 1)
    {
      double scale = UnitConversion.ScaleFactor(sourceunit, targetunit);
      scale = Math.Pow(scale, pow);

      return value * scale;
    }

    /// <summary>
    /// Units with no arm here fall back to the feet abbreviation.
    /// </summary>
    public static string UnitAbbreviation(Units unit)
    {
      return unit switch
      {
        Units.Meters => UnitAbbreviations.Meters,
        Units.Centimeters => UnitAbbreviations.Centimeters,
        Units.Millimeters => UnitAbbreviations.Millimeters,
        Units.Feet => UnitAbbreviations.Feet,
        Units.Inches => UnitAbbreviations.Inches,
        Units.Yards => UnitAbbreviations.Yards,
        Units.Kilometers => UnitAbbreviations.Kilometers,
        Units.Miles => UnitAbbreviations.Miles,
        Units.Micrometers => UnitAbbreviations.Micrometers,
        Units.Mils => UnitAbbreviations.Mils,
        Units.Microinches => UnitAbbreviations.Microinches,
        _ => UnitAbbreviations.Feet,
      };
    }

    /// <summary>
    /// Math.Round rounds midpoints to even here, so 0.125 at two places becomes 0.12. The number is
    /// printed with the current culture's decimal separator.
    /// </summary>
    public static string CommonDoulbeStringFormating(double value, Units unit, int decimalplace)
    {
      double result = Math.Round(value, decimalplace);

      return $"{result} {UnitAbbreviation(unit)}";
    }

    /// <summary>
    /// Worked example with fraction 8 and 0.5 in left after truncation: 0.5 × 8 = 4 and
    /// GreatestCommonDivider(4, 8) = 4, so the text ends "1/2". The three mixed formatters below
    /// repeat these steps from a smaller top unit.
    /// </summary>
    public static string MileYardFeetInchFormating(double value, int fraction)
    {
      double mile = UnitConvert(value, Units.Miles, Autodesk.Navisworks.Api.Application.ActiveDocument.Units, 1);
      double intMile = Math.Truncate(mile);

      double yard = UnitConvert(mile - intMile, Units.Yards, Units.Miles, 1);
      double intYard = Math.Truncate(yard);

      double feet = UnitConvert(yard - intYard, Units.Feet, Units.Yards, 1);
      double intFeet = Math.Truncate(feet);

      double inch = UnitConvert(feet - intFeet, Units.Inches, Units.Feet, 1);
      double intInch = Math.Truncate(inch);

      // Rounds the leftover inch to the nearest 1/fraction. A remainder of 0.97 in with fraction 8
      // gives 8, which reduces to 1/1 and takes the first branch below.
      int fractionalValue = (int)Math.Round((inch - intInch) * fraction);
      // A zero numerator gives divider = fraction, so increaseValue becomes 1 and the last branch
      // prints whole inches with no fraction.
      int divider = GreatestCommonDivider(Math.Abs(fractionalValue), fraction);
      fractionalValue /= divider;

      int increaseValue = fraction / divider;

      // A fraction that rounded up to a whole inch is shown by adding one to the inch count
      // instead of printing n/n.
      if (fractionalValue == increaseValue)
      {
        return $"{intMile}{UnitAbbreviations.Miles} {intYard}{UnitAbbreviations.Yards} {intFeet}{UnitAbbreviations.Feet} {intInch + 1}{UnitAbbreviations.Inches}";
      }
      else if (fractionalValue != 0 && increaseValue != 0)
      {
        return $"{intMile}{UnitAbbreviations.Miles} {intYard}{UnitAbbreviations.Yards} {intFeet}{UnitAbbreviations.Feet} {intInch}{UnitAbbreviations.Inches} {fractionalValue}/{increaseValue}";
      }
      else
      {
        return $"{intMile}{UnitAbbreviations.Miles} {intYard}{UnitAbbreviations.Yards} {intFeet}{UnitAbbreviations.Feet} {intInch}{UnitAbbreviations.Inches}";
      }
    }

    /// <summary>
    /// Same steps as MileYardFeetInchFormating without the mile level, so whole miles appear inside
    /// the yard count.
    /// </summary>
    public static string YardsFeetInchFormating(double value, int fraction)
    {
      double yard = UnitConvert(value, Units.Yards, Autodesk.Navisworks.Api.Application.ActiveDocument.Units, 1);
      double intYard = Math.Truncate(yard);

      double feet = UnitConvert(yard - intYard, Units.Feet, Units.Yards, 1);
      double intFeet = Math.Truncate(feet);

      double inch = UnitConvert(feet - intFeet, Units.Inches, Units.Feet, 1);
      double intInch = Math.Truncate(inch);

      int fractionalValue = (int)Math.Round((inch - intInch) * fraction);
      int divider = GreatestCommonDivider(Math.Abs(fractionalValue), fraction);
      fractionalValue /= divider;

      int increaseValue = fraction / divider;

      if (fractionalValue == increaseValue)
      {
        return $"{intYard}{UnitAbbreviations.Yards} {intFeet}{UnitAbbreviations.Feet} {intInch + 1}{UnitAbbreviations.Inches}";
      }
      else if (fractionalValue != 0 && increaseValue != 0)
      {
        return $"{intYard}{UnitAbbreviations.Yards} {intFeet}{UnitAbbreviations.Feet} {intInch}{UnitAbbreviations.Inches} {fractionalValue}/{increaseValue}";
      }
      else
      {
        return $"{intYard}{UnitAbbreviations.Yards} {intFeet}{UnitAbbreviations.Feet} {intInch}{UnitAbbreviations.Inches}";
      }
    }

    /// <summary>
    /// Unlike the fraction formatters, the leftover inches are rounded to decimalplace and printed
    /// without an inch suffix. With document units of feet, 5.5 gives "5ft 6".
    /// </summary>
    public static string FeetInchFormating(double value, int decimalplace)
    {
      double feet = UnitConvert(value, Units.Feet, Autodesk.Navisworks.Api.Application.ActiveDocument.Units, 1);
      double intFeet = Math.Truncate(feet);

      double inch = UnitConvert(feet - intFeet, Units.Inches, Units.Feet, 1);
      inch = Math.Round(inch, decimalplace);

      return $"{intFeet}{UnitAbbreviations.Feet} {inch}";
    }

    /// <summary>
    /// Same fraction steps as above, starting from feet, so whole yards and miles are folded into
    /// the feet count.
    /// </summary>
    public static string FeetInchFractionFormation(double value, int fraction)
    {
      double feet = UnitConvert(value, Units.Feet, Autodesk.Navisworks.Api.Application.ActiveDocument.Units, 1);
      double intFeet = Math.Truncate(feet);

      double inch = UnitConvert(feet - intFeet, Units.Inches, Units.Feet, 1);
      double intInch = Math.Truncate(inch);

      int fractionalValue = (int)Math.Round((inch - intInch) * fraction);
      int divider = GreatestCommonDivider(Math.Abs(fractionalValue), fraction);
      fractionalValue /= divider;

      int increaseValue = fraction / divider;

      if (fractionalValue == increaseValue)
      {
        return $"{intFeet}{UnitAbbreviations.Feet} {intInch + 1}{UnitAbbreviations.Inches}";
      }
      else if (fractionalValue != 0 && increaseValue != 0)
      {
        return $"{intFeet}{UnitAbbreviations.Feet} {intInch}{UnitAbbreviations.Inches} {fractionalValue}/{increaseValue}";
      }
      else
      {
        return $"{intFeet}{UnitAbbreviations.Feet} {intInch}{UnitAbbreviations.Inches}";
      }
    }

    /// <summary>
    /// Everything is expressed in inches; with document units of feet, a value of 3 prints "36in".
    /// </summary>
    public static string InchesFraction(double value, int fraction)
    {
      double inch = UnitConvert(value, Units.Inches, Autodesk.Navisworks.Api.Application.ActiveDocument.Units, 1);
      double intInch = Math.Truncate(inch);

      int fractionalValue = (int)Math.Round((inch - intInch) * fraction);
      int divider = GreatestCommonDivider(Math.Abs(fractionalValue), fraction);
      fractionalValue /= divider;

      int increaseValue = fraction / divider;

      if (fractionalValue == increaseValue)
      {
        return $"{intInch + 1}{UnitAbbreviations.Inches}";
      }
      else if (fractionalValue != 0 && increaseValue != 0)
      {
        return $"{intInch}{UnitAbbreviations.Inches} {fractionalValue}/{increaseValue}";
      }
      else
      {
        return $"{intInch}{UnitAbbreviations.Inches}";
      }
    }

    /// <summary>
    /// Euclid's algorithm by repeated remainder. For (6, 8), b becomes 8 % 6 = 2, then a becomes 6
    /// % 2 = 0, so 2 is returned. If either input is 0, the other is returned unchanged; callers
    /// pass an absolute numerator.
    /// </summary>
    public static int GreatestCommonDivider(int a, int b)
    {
      while (a != 0 && b != 0)
      {
        if (a > b)
        {
          a %= b;
        }
        else
        {
          b %= a;
        }
      }

      return a == 0 ? b : a;
    }

    /// <summary>
    /// No conversion happens here: value must already be in square units of unit, and it is rounded
    /// to four places before the ² suffix.
    /// </summary>
    public static string DoubleAreaFormating(double value, Units unit)
    {
      return $"{Math.Round(value, 4)} {UnitAbbreviation(unit)}²";
    }

    /// <summary>
    /// Cubic counterpart of DoubleAreaFormating, likewise with no conversion.
    /// </summary>
    public static string DoubleVolumnFormating(double value, Units unit)
    {
      return $"{Math.Round(value, 4)} {UnitAbbreviation(unit)}³";
    }

    /// <summary>
    /// The product name picks the registry folder, and version is inserted as given into the path
    /// under the current user's 64-bit registry view. A missing key leaves unitSet as it was. If
    /// one of the three values is absent, its ToString call throws and the error is logged at
    /// Verbose level, while entries already assigned keep their new values.
    /// </summary>
    public static void SetDisplayUnit(string version, string productName)
    {
      string registryProductName = GetProductNameInRegistry(productName);

      try
      {
        var subKey = @$"Software\Autodesk\{registryProductName}\{version}\GlobalOptions\interface\disp_units";

        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
        using (RegistryKey unitsKey = baseKey.OpenSubKey(subKey))
        {
          if (unitsKey != null)
          {
            unitSet[UnitParam.LinearFormat] = unitsKey?.GetValue("linear_format").ToString();
            unitSet[UnitParam.FractionalPrecision] = unitsKey?.GetValue("fractional_precision").ToString();
            unitSet[UnitParam.DecimalPlaces] = unitsKey?.GetValue("decimal_places").ToString();
          }
        }
      }
      catch (Exception exception)
      {
        LogHelper.Log.Verbose($"Error - Reading Windows Registry Error. - {exception}");
      }
    }

    /// <summary>
    /// Private, so outside code reaches these only through UnitAbbreviation and the formatters; the
    /// micro prefixes use the μ character.
    /// </summary>
    private static class UnitAbbreviations
    {
      public const string Centimeters = "cm";
      public const string Feet = "ft";
      public const string Inches = "in";
      public const string Kilometers = "km";
      public const string Meters = "m";
      public const string Microinches = "μin";
      public const string Micrometers = "μm";
      public const string Miles = "mi";
      public const string Millimeters = "mm";
      public const string Mils = "mil";
      public const string Yards = "yd";
    }
  }
}

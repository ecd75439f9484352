/*
 * Lists the metric and imperial length units and composite formats, such as feet-inches-fraction,
 * that a value can be displayed in.
 */
namespace Veldalin.Vdc.Navisworks.Helpers {
    public enum DisplayUnit {
        Kilometers,
        Meters,
        Centimeters,
        Milimeters,
        Micrometers,
        Miles,
        MilesYardsFeetInchesFraction,
        Yards,
        YardsFeetInchesFraction,
        Feet,
        FeetInches,
        FeetInchesFraction,
        Inches,
        InchesFractions,
        Mils,
        MicroInches
    }
}

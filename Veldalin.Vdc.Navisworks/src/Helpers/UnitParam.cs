namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// The unit settings UnitConverter reads from the host's registry key.
    /// </summary>
    public enum UnitParam
    {
        LinearFormat,
        FractionalPrecision,
        DecimalPlaces
    }
}

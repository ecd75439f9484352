namespace Veldalin.Vdc.Navisworks.Models
{
    /// <summary>
    /// Kind of a markup in the view's redline JSON, read by name.
    /// </summary>
    public enum RedlineType
    {
        RedlineCollection,
        RedlineArrow,
        RedlineCloud,
        RedlineEllipse,
        RedlineLine,
        RedlineText
    }
}

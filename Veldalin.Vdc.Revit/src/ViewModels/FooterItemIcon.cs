namespace Veldalin.Vdc.Revit.ViewModels
{
    /// <summary>The image a footer message shows.</summary>
    public enum FooterItemIcon
    {
        Error,
        Info,
        Load,
        Success
    }
}

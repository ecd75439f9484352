namespace Veldalin.Vdc.Navisworks.ViewModels
{
    /// <summary>
    /// Icon shown beside a footer message.
    /// </summary>
    public enum FooterItemIcon
    {
        Error,
        Info,
        Load,
        Success
    }
}

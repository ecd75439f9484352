namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// The ribbon buttons that toggle a dock pane.
    /// </summary>
    public enum RibbonButton
    {
        Activity,
        Issues,
        Models,
        Settings
    }
}

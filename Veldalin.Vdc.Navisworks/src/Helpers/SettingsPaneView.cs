namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// Views the settings pane can show.
    /// </summary>
    public enum SettingsPaneView
    {
        AddLevel,
        Projects,
        Settings,
        Start
    }
}

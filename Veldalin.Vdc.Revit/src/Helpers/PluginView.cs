namespace Veldalin.Vdc.Revit.Helpers
{
    /// <summary>The pages of the pane; MainViewModel holds one view model for each.</summary>
    public enum PluginView
    {
        Start,
        Locations,
        Projects,
        Duplicates,
        Quantities,
        Gridlines,
        SelectProject
    }

    /// <summary>The ribbon buttons; each one's command publishes AddinButtonClicked with its value.</summary>
    public enum AddinButton
    {
        Locations,
        Gridlines,
        Quantities
    }

    /// <summary>Facts about the host, set by the application class at start-up.</summary>
    public static class RevitMetadata
    {
        public static string VersionName { get; set; }
    }
}

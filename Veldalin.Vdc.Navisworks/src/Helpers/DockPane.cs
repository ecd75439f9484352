namespace Veldalin.Vdc.Navisworks.Helpers {
    /// <summary>
    /// DockPane IDs used to identify references between DockPanes.
    /// </summary>
    public static class DockPane {
        /// <summary>
        /// Activity Feed DockPane ID.
        /// </summary>
        public const string Activity = "Veldalin.Vdc.Navisworks.ActivityDockPane";

        /// <summary>
        /// Drawing DockPane ID.
        /// </summary>
        public const string Drawing = "Veldalin.Vdc.Navisworks.DrawingDockPane";

        /// <summary>
        /// Plugin DockPane ID.
        /// </summary>
        public const string Plugin = "Veldalin.Vdc.Navisworks.PluginDockPane";

        /// <summary>
        /// Models DockPane ID.
        /// </summary>
        public const string Models = "Veldalin.Vdc.Navisworks.ModelsDockPane";

        /// <summary>
        /// Settings DockPane ID.
        /// </summary>
        public const string Settings = "Veldalin.Vdc.Navisworks.SettingsDockPane";
    }
}

using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewsActivity;

namespace Veldalin.Vdc.Navisworks
{
    /// <summary>
    ///     A DockPane Plugin scaffold for making UI in Navisworks
    ///     that functions as a panel, anchored to one of the sides of the main window.
    /// </summary>
    [DockPanePlugin(432, 500, MinimumWidth = 432, FixedSize = false, AutoScroll = false)]
    [Plugin("Veldalin.Vdc.Navisworks.ActivityDockPane", "PRCR", DisplayName = "Issue Activity", ToolTip = "Activity")]
    public class ActivityDockPane : DockPaneBase
    {
        #region Overrides

        protected override void OnLoaded()
        {
            // Sets the issue activity button on the ribbon to checked
            PluginRibbonCommandHandler.SetButtonToChecked(RibbonButton.Activity);
        }

        public override void OnVisibleChanged()
        {
            // Name is compared so the Close only runs for this pane's own plugin record; a hidden
            // pane clears the ribbon toggle.
            if (Visible == false && Name == "Veldalin.Vdc.Navisworks.ActivityDockPane")
            {
                // This fires when the user hits the X in the pane
                PluginRibbonCommandHandler.Close(RibbonButton.Activity);
            }
        }

        /// <summary>
        /// Each call builds a new control, and DockPaneBase disposes the old one when the host
        /// destroys it.
        /// </summary>
        public override Control CreateControlPane()
        {
            return new WinformActivity {Dock = DockStyle.Fill};
        }

        #endregion
    }
}

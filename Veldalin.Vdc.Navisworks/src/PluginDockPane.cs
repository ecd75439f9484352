using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Views;

namespace Veldalin.Vdc.Navisworks
{
    /// <summary>
    ///     The Issues pane: a DockPane Plugin anchored to one of the sides of the main window that
    ///     shows the coordination issues views.
    /// </summary>
    [DockPanePlugin(432, 500, MinimumWidth = 432, FixedSize = false, AutoScroll = false)]
    [Plugin("Veldalin.Vdc.Navisworks.PluginDockPane", "PRCR", DisplayName = "Issues", ToolTip = "Issues")]
    public class PluginDockPane : DockPaneBase
    {
        #region Overrides

        protected override void OnLoaded()
        {
            // Sets the issues button on the ribbon to checked
            PluginRibbonCommandHandler.SetButtonToChecked(RibbonButton.Issues);
        }

        public override void OnVisibleChanged()
        {
            if (Visible == false && Name == DockPane.Plugin)
            {
                // This fires when the user hits the X in the pane
                PluginRibbonCommandHandler.Close(RibbonButton.Issues);
            }
        }

        public override Control CreateControlPane()
        {
            return new WinformPlugin { Dock = DockStyle.Fill };
        }

        #endregion
    }
}

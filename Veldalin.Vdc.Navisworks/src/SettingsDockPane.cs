using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewsSettings;

namespace Veldalin.Vdc.Navisworks
{
    /// <summary>
    ///     A DockPane Plugin scaffold for making UI in Navisworks
    ///     that functions as a panel, anchored to one of the sides of the main window.
    /// </summary>
    [DockPanePlugin(432, 500, MinimumWidth = 432, FixedSize = false, AutoScroll = false)]
    [Plugin("Veldalin.Vdc.Navisworks.SettingsDockPane", "PRCR", DisplayName = "Settings", ToolTip = "Settings")]
    public class SettingsDockPane : DockPaneBase
    {
        #region Overrides

        protected override void OnLoaded()
        {
            // Sets the settings button on the ribbon to checked
            PluginRibbonCommandHandler.SetButtonToChecked(RibbonButton.Settings);
        }

        /// <summary>
        /// Only a hide of this named pane turns the Settings button off; showing the pane does
        /// nothing here.
        /// </summary>
        public override void OnVisibleChanged()
        {
            if (Visible == false && Name == "Veldalin.Vdc.Navisworks.SettingsDockPane")
            {
                // This fires when the user hits the X in the pane
                PluginRibbonCommandHandler.Close(RibbonButton.Settings);
            }
        }


        /// <summary>
        /// A new WinformSettings is built per call; the old one is disposed by DockPaneBase.
        /// </summary>
        public override Control CreateControlPane()
        {
            return new WinformSettings { Dock = DockStyle.Fill };
        }

        #endregion
    }
}

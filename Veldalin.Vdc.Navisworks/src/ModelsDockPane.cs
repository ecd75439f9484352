using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewsPublish;

namespace Veldalin.Vdc.Navisworks
{
    /// <summary>
    ///     A DockPane Plugin scaffold for making UI in Navisworks
    ///     that functions as a panel, anchored to one of the sides of the main window.
    /// </summary>
    [DockPanePlugin(432, 500, MinimumWidth = 432, FixedSize = false, AutoScroll = false)]
    [Plugin("Veldalin.Vdc.Navisworks.ModelsDockPane", "PRCR", DisplayName = "Models")]
    public class ModelsDockPane : DockPaneBase
    {
        protected override void OnLoaded()
        {
            // Sets the Publish a model button on the ribbon to checked
            PluginRibbonCommandHandler.SetButtonToChecked(RibbonButton.Models);
        }

        /// <summary>
        /// Only a hide of this named pane turns the Publish button off; showing the pane does
        /// nothing here.
        /// </summary>
        public override void OnVisibleChanged()
        {
            if (Visible == false && Name == "Veldalin.Vdc.Navisworks.ModelsDockPane")
            {
                // This fires when the user hits the X in the pane
                PluginRibbonCommandHandler.Close(RibbonButton.Models);
            }
        }

        /// <summary>
        /// A new WinformPublish is built per call; the old one is disposed by DockPaneBase.
        /// </summary>
        public override Control CreateControlPane()
        {
            return new WinformPublish {Dock = DockStyle.Fill};
        }
    }
}

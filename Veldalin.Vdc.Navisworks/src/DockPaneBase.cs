using Autodesk.Navisworks.Api.Plugins;
using System.Windows.Forms;

namespace Veldalin.Vdc.Navisworks
{
    /// <summary>
    ///     A DockPane Plugin scaffold for making UI in Navisworks
    ///     that functions as a panel, anchored to one of the sides of the main window.
    /// </summary>
    [DockPanePlugin(432, 500, MinimumWidth = 432, FixedSize = false, AutoScroll = false)]
    public class DockPaneBase : DockPanePlugin
    {
        #region Overrides

        /// <summary>
        /// The host hands back each pane it created; disposing it here frees the Windows Forms
        /// handles of that control.
        /// </summary>
        public override void DestroyControlPane(Control pane)
        {
            //Clean up a created Control Pane window
            pane.Dispose();
        }

        #endregion
    }
}

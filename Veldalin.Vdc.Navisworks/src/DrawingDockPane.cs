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
    [DockPanePlugin(800, 600, MinimumWidth = 600, FixedSize = false, AutoScroll = false)]
    [Plugin("Veldalin.Vdc.Navisworks.DrawingDockPane", "PRCR",
        DisplayName = "Drawing", ToolTip = "Drawing")]
    public class DrawingDockPane : DockPanePlugin
    {
        /// <summary>
        /// Kept as a field so CreateControlPane returns the same control every time instead of
        /// building a new one.
        /// </summary>
        private Control _drawingPane;
        private bool _initial;

        #region Overrides

        protected override void OnLoaded()
        {
            base.OnLoaded();
            _initial = true;

            CreateControlPane();
        }


        /// <summary>
        /// On the first visibility change after load the pane is hidden once; later changes only
        /// check the drawing control.
        /// </summary>
        public override void OnVisibleChanged()
        {
            if (_initial)
            {
                _initial = false;
                Visible = false;
            }

            // Assumes CreateControlPane has already run; OnLoaded calls it, so _drawingPane is set
            // by now.
            if (_drawingPane.Visible == false)
            {
                PubSub.Instance.Publish(Notification.DrawingWindowCloseClick);
            }
        } // OnVisibleChanged

        public override Control CreateControlPane()
        {
            if (_drawingPane == null || _drawingPane.IsDisposed)
            {
                _drawingPane = new DrawingPlugin { Dock = DockStyle.Fill };
                return _drawingPane;
            }
            else
            {
                return _drawingPane;
            }
        } // CreateControlPane
        /// <summary>
        /// Hides the pane after loading finishes and clears the first-time flag so OnVisibleChanged
        /// does not hide it again.
        /// </summary>
        public void PostInitial()
        {
            // Set visible false in post
            // to prevent the layour manager from complaining
            // about the readding controls while the dock
            // pane is still loading
            this.Visible = false;
            _initial = false;

        }

        public override void DestroyControlPane(Control pane)
        {
            //Clean up a created Control Pane window
            pane.Dispose();
        }

        #endregion
    }
}

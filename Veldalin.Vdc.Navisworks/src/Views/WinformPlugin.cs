using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Veldalin.Vdc.Navisworks.Views
{
    /// <summary>
    /// WinForms control of the Issues pane; on Load it hosts the WPF MainView in an ElementHost.
    /// </summary>
    public class WinformPlugin : UserControl
    {
        private IContainer components = null;

        public WinformPlugin()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            Load += WinformPlugin_Load;
        }

        private void WinformPlugin_Load(object sender, EventArgs e)
        {
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new MainView() });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Hosts the WPF ActivityMainView inside a WinForms UserControl, building the ElementHost only when
 * the control first loads rather than in the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Veldalin.Vdc.Navisworks.ViewsActivity
{
    public class WinformActivity : UserControl
    {
        public WinformActivity()
        {
            InitializeComponent();
        }

        private void WinformActivity_Load(object sender, EventArgs e)
        {

            // Filling the dock makes the hosted WPF view resize along with this control.
            var mainHost = new ElementHost
            {
                Dock = DockStyle.Fill,
            };

            var myUI = new ActivityMainView();
            myUI.InitializeComponent();
            mainHost.Child = myUI;
            this.Controls.Add(mainHost);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        /// <summary>
        /// Hooking Load here is what makes WinformActivity_Load run when the control first loads.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Load += new System.EventHandler(this.WinformActivity_Load);
        }
    }
}

using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Veldalin.Vdc.Navisworks.ViewsSettings
{
    /// <summary>
    /// WinForms control that the settings pane dock pane hands to the host.
    /// </summary>
    public class WinformSettings : UserControl
    {
        public WinformSettings()
        {
            // The WPF view is hosted once the control loads, as in WinformActivity.
            Load += (sender, e) => Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new SettingsMainView() });
        }
    }
}

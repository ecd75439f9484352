using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Veldalin.Vdc.Navisworks.ViewsPublish
{
    /// <summary>
    /// WinForms control that the Models (publish) pane dock pane hands to the host.
    /// </summary>
    public class WinformPublish : UserControl
    {
        public WinformPublish()
        {
            // The WPF view is hosted once the control loads, as in WinformActivity.
            Load += (sender, e) => Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new PublishMainView() });
        }
    }
}

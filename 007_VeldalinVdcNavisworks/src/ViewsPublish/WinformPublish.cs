using System.Windows.Forms;

namespace Veldalin.Vdc.Navisworks.ViewsPublish
{
    /// <summary>
    /// WinForms control that the Models (publish) pane dock pane hands to the host.
    /// </summary>
    public class WinformPublish : UserControl
    {
    }
}

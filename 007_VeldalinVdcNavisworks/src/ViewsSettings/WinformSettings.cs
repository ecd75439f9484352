using System.Windows.Forms;

namespace Veldalin.Vdc.Navisworks.ViewsSettings
{
    /// <summary>
    /// WinForms control that the settings pane dock pane hands to the host.
    /// </summary>
    public class WinformSettings : UserControl
    {
    }
}

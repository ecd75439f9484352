using System.Windows.Forms;

namespace Veldalin.Vdc.Navisworks.ViewsPublish
{
    /// <summary>
    /// WinForms control that the drawing pane dock pane hands to the host.
    /// </summary>
    public class DrawingPlugin : UserControl
    {
    }
}

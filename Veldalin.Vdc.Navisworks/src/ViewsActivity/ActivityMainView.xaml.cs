using System.Windows.Controls;

namespace Veldalin.Vdc.Navisworks.ViewsActivity
{
    /// <summary>
    /// Root WPF view of the Issue Activity pane; WinformActivity calls InitializeComponent.
    /// </summary>
    public partial class ActivityMainView : UserControl
    {
    }
}

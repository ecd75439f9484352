using System.Windows.Controls;
using Unity;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModelsPublish;

namespace Veldalin.Vdc.Navisworks.ViewsPublish
{
    /// <summary>
    /// WPF view of the drawing pane, bound to DrawingPickPointViewModel (which subscribes itself
    /// to PubSub for the calibration messages).
    /// </summary>
    public partial class DrawingView : UserControl
    {
        public DrawingView()
        {
            InitializeComponent();
            DataContext = IoCContainer.Instance.Container.Resolve<DrawingPickPointViewModel>();
        }
    }
}

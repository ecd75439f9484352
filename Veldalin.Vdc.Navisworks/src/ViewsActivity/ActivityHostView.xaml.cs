using System.Windows.Controls;
using Unity;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModelsActivity;
using Veldalin.Vdc.Navisworks.ViewModelsIssueActivity;

namespace Veldalin.Vdc.Navisworks.ViewsActivity
{
    /// <summary>
    /// Content of ActivityMainView, bound to ActivityMainViewModel; its footer shows the messages
    /// that ActivityFooterViewModel receives from PubSub.
    /// </summary>
    public partial class ActivityHostView : UserControl
    {
        public ActivityHostView()
        {
            InitializeComponent();
            var footer = IoCContainer.Instance.Container.Resolve<ActivityFooterViewModel>();
            PubSub.Instance.Subscribe(footer);
            Footer.DataContext = footer;
            DataContext = IoCContainer.Instance.Container.Resolve<ActivityMainViewModel>();
        }
    }
}

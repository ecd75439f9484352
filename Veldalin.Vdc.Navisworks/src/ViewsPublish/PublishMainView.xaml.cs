using System.Windows.Controls;
using Unity;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModelsPublish;

namespace Veldalin.Vdc.Navisworks.ViewsPublish
{
    /// <summary>
    /// Root WPF view of the Models (publish) pane, bound to PublishMainViewModel; its footer shows
    /// the messages that PublishFooterViewModel receives from PubSub.
    /// </summary>
    public partial class PublishMainView : UserControl
    {
        public PublishMainView()
        {
            InitializeComponent();
            var footer = IoCContainer.Instance.Container.Resolve<PublishFooterViewModel>();
            PubSub.Instance.Subscribe(footer);
            Footer.DataContext = footer;
            DataContext = IoCContainer.Instance.Container.Resolve<PublishMainViewModel>();
        }
    }
}

using System.Windows.Controls;
using Unity;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;

namespace Veldalin.Vdc.Navisworks.Views
{
    /// <summary>
    /// Root WPF view of the Issues pane, bound to MainViewModel; its footer shows the messages
    /// that FooterViewModel receives from PubSub.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            var footer = IoCContainer.Instance.Container.Resolve<FooterViewModel>();
            PubSub.Instance.Subscribe(footer);
            Footer.DataContext = footer;
            DataContext = IoCContainer.Instance.Container.Resolve<MainViewModel>();
        }
    }
}

using System.Windows.Controls;
using Unity;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModelsSettings;

namespace Veldalin.Vdc.Navisworks.ViewsSettings
{
    /// <summary>
    /// Root WPF view of the Settings pane, bound to SettingsMainViewModel; its footer shows the
    /// messages that SettingsFooterViewModel receives from PubSub.
    /// </summary>
    public partial class SettingsMainView : UserControl
    {
        public SettingsMainView()
        {
            InitializeComponent();
            var footer = IoCContainer.Instance.Container.Resolve<SettingsFooterViewModel>();
            PubSub.Instance.Subscribe(footer);
            Footer.DataContext = footer;
            DataContext = IoCContainer.Instance.Container.Resolve<SettingsMainViewModel>();
        }
    }
}

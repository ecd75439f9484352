using System.Windows;
using System.Windows.Controls;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Navisworks.ViewModelsSettings;

namespace Veldalin.Vdc.Navisworks.ViewsSettings
{
    /// <summary>
    /// Views of the Settings pane. An edited level elevation is handed to the settings view
    /// model, which patches the level when the value differs from the server's.
    /// </summary>
    public partial class SettingsTemplates : ResourceDictionary
    {
        public SettingsTemplates()
        {
            InitializeComponent();
        }

        private void LevelEdited(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            if (element.DataContext is BimLevelItemViewModel level
                && ItemsControl.ItemsControlFromItemContainer(element.TemplatedParent)?.DataContext is SettingsViewModel settings)
            {
                settings.UpdateBimLevelItemViewModel(level);
            }
        }
    }
}

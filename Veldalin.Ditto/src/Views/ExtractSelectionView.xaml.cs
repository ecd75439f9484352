/*
 * Code-behind that keeps the "select all" checkbox in step with the tool and option selections
 * held by its ExtractSelectionVm.
 */
using System.Windows.Controls;
using System.Windows;
using Veldalin.Ditto.ViewModels;

namespace Veldalin.Ditto.Views
{
    public partial class ExtractSelectionView : UserControl
    {
        public ExtractSelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The box is checked when every tool and every option of each selected tool is selected,
        /// indeterminate when some tools are selected but not all, and unchecked when no tool is
        /// selected. Example: tool A selected with all its options and tool B unselected gives
        /// indeterminate. An empty Tools list leaves allOptionsSelected true, so the box is
        /// checked.
        /// </summary>
        private void CheckBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ExtractSelectionVm;
            if (vm?.Tools == null)
            {
                return;
            }

            bool? select = false;
            bool allOptionsSelected = true;
            foreach (var tool in vm.Tools)
            {
                if (tool.IsSelected)
                {
                    select = null;

                    foreach (var option in tool.Options)
                    {
                        if (!option.IsSelected) 
                        { 
                            allOptionsSelected = false;
                        }
                    }

                    continue;
                }

                allOptionsSelected = false;
            }

            SelectAllCheckBox.IsChecked = allOptionsSelected ? true : select;
            // Turned off again so a user's click only toggles between checked and unchecked, while
            // code can still set the indeterminate state.
            SelectAllCheckBox.IsThreeState = false;
        }
    }
}

/*
 * Adds an IsExpanded boolean dependency property to a Button, registered through RegisterAttached
 * with this class as owner, so bindings and templates can read and set it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Vdc.Utilities.Templates
{
    public class TreeToggleModel : Button
    {
        public bool IsExpanded { get => (bool) GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.RegisterAttached(nameof(IsExpanded), typeof(bool),
                typeof(TreeToggleModel));
    }
}

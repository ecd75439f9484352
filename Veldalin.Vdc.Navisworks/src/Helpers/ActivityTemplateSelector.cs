/*
 * Picks the WPF data template for an activity-feed item by its runtime type. It looks up a
 * resource with the matching key from the container element. Four activity types are mapped; any
 * other item, or a container that is not a FrameworkElement, gets null.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public class ActivityTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is FrameworkElement element)) return null;

            if (item is ActivityComment)
            {
                // FindResource searches up the element tree and throws if no resource with this
                // key exists.
                return element.FindResource("ActivityComment") as DataTemplate;
            }

            if (item is ActivityCreation)
            {
                return element.FindResource("ActivityCreation") as DataTemplate;
            }

            if (item is ActivityStatusChange)
            {
                return element.FindResource("ActivityStatusChange") as DataTemplate;
            }

            if (item is ActivityAssignment)
            {
                return element.FindResource("ActivityAssignment") as DataTemplate;
            }

            return null;
        }
    }
}

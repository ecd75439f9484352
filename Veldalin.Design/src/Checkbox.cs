/*
 * A CheckBox subclass whose only change is making WPF look up a default style keyed by Checkbox.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Design
{
  public class Checkbox : CheckBox
  {
    static Checkbox()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Checkbox ), new FrameworkPropertyMetadata( typeof( Checkbox ) ) );
    }
  }
}

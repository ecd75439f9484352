/*
 * A ContentControl whose only change is a default style keyed by Body.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Design
{
  public class Body : ContentControl
  {
    static Body()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Body ), new FrameworkPropertyMetadata( typeof( Body ) ) );
    }
  }
}

/*
 * A Border subclass, so it holds a single child, with its own default style and a boolean
 * IsHoverable flag that defaults to false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Design
{
  public class Card : Border
  {
    /// <summary>
    /// Has no change callback; the class only stores the flag.
    /// </summary>
    public static readonly DependencyProperty IsHoverableProperty = DependencyProperty.Register( nameof( IsHoverable ), typeof( bool ), typeof( Card ), new FrameworkPropertyMetadata( false ) );

    static Card()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Card ), new FrameworkPropertyMetadata( typeof( Card ) ) );
    }

    public bool IsHoverable
    {
      get => (bool)GetValue( IsHoverableProperty );
      set => SetValue( IsHoverableProperty, value );
    }
  }
}

/*
 * A WPF Button subclass that adds size, type, label and icon properties, with the same icon lookup
 * as Avatar. A change to Icon goes through OnIconChanged to SetIconGeometry. That method turns the
 * enum member name into an "Icon.<name>" resource key and resolves it against the Icons.xaml
 * dictionary merged into each instance by the constructor.
 */
using System.Windows;
using System.Windows.Media;

namespace Veldalin.Design
{
  public class Button : System.Windows.Controls.Button
  {
    public static readonly DependencyProperty ButtonSizeProperty = DependencyProperty.Register( nameof( ButtonSize ), typeof( ButtonSize ), typeof( Button ), new FrameworkPropertyMetadata( ButtonSize.Medium ) );
    public static readonly DependencyProperty ButtonTypeProperty = DependencyProperty.Register( nameof( ButtonType ), typeof( ButtonType ), typeof( Button ), new FrameworkPropertyMetadata( ButtonType.Primary ) );
    /// <summary>
    /// Has a change callback that fires only when the value differs, so the None default never
    /// triggers a lookup.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register( nameof( Icon ), typeof( Icon ), typeof( Button ), new FrameworkPropertyMetadata( Icon.None, OnIconChanged ) );
    public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register( nameof( IconGeometry ), typeof( Geometry ), typeof( Button ), new FrameworkPropertyMetadata( null ) );
    /// <summary>
    /// Label is a separate string property from the inherited Content and defaults to null.
    /// </summary>
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register( nameof( Label ), typeof( string ), typeof( Button ), new FrameworkPropertyMetadata( null ) );

    static Button()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Button ), new FrameworkPropertyMetadata( typeof( Button ) ) );
    }

    public Button()
    {
      // Merged before any XAML-set Icon is applied, so FindResource can reach the icon keys when
      // OnIconChanged runs.
      Resources.MergedDictionaries.Add( new ResourceDictionary { Source = new System.Uri( "/Veldalin.Design;component/Foundation/Icons.xaml", System.UriKind.Relative ) } );
    }

    public ButtonSize ButtonSize
    {
      get => (ButtonSize)GetValue( ButtonSizeProperty );
      set => SetValue( ButtonSizeProperty, value );
    }

    public ButtonType ButtonType
    {
      get => (ButtonType)GetValue( ButtonTypeProperty );
      set => SetValue( ButtonTypeProperty, value );
    }

    public Icon Icon
    {
      get => (Icon)GetValue( IconProperty );
      set => SetValue( IconProperty, value );
    }

    public Geometry IconGeometry
    {
      get => (Geometry)GetValue( IconGeometryProperty );
      set => SetValue( IconGeometryProperty, value );
    }

    public string Label
    {
      get => (string)GetValue( LabelProperty );
      set => SetValue( LabelProperty, value );
    }

    #region Methods
    private static void OnIconChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( (Button)d ).SetIconGeometry( (Icon)e.NewValue );
    }

    private void SetIconGeometry( Icon icon )
    {
      // None returns without touching IconGeometry.
      if ( icon == Icon.None ) return;

      var key = $"Icon.{System.Enum.GetName( typeof( Icon ), icon )}";
      // FindResource throws for a missing key. The as cast gives null when the resource is not a
      // Geometry.
      IconGeometry = FindResource( key ) as Geometry;
    }
    #endregion
  }
}

/*
 * An avatar control that holds its size, type, command, image, initials and icon as dependency
 * properties and has one piece of logic: turning an Icon enum value into a Geometry. When Icon
 * changes, the static callback hands the new value to SetIconGeometry. That method builds a
 * resource key from the enum member's name and looks it up through FindResource. The lookup can
 * succeed because the constructor first merges the Icons.xaml dictionary into this instance's own
 * resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Veldalin.Design
{
  public class Avatar : UserControl
  {
    /// <summary>
    /// Defaults to Medium, so an Avatar with no explicit size still has a defined AvatarSize.
    /// </summary>
    public static readonly DependencyProperty AvatarSizeProperty = DependencyProperty.Register( nameof( AvatarSize ), typeof( AvatarSize ), typeof( Avatar ), new FrameworkPropertyMetadata( AvatarSize.Medium ) );
    public static readonly DependencyProperty AvatarTypeProperty = DependencyProperty.Register( nameof( AvatarType ), typeof( AvatarType ), typeof( Avatar ), new FrameworkPropertyMetadata( AvatarType.Image ) );
    /// <summary>
    /// Command and CommandParameter default to null, and nothing in this class ever executes
    /// Command; the class only stores it.
    /// </summary>
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register( nameof( Command ), typeof( ICommand ), typeof( Avatar ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register( nameof( CommandParameter ), typeof( object ), typeof( Avatar ), new FrameworkPropertyMetadata( null ) );
    /// <summary>
    /// The only property here with a change callback. WPF raises it only when the value actually
    /// changes, so leaving Icon at its None default never runs the lookup.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register( nameof( Icon ), typeof( Icon ), typeof( Avatar ), new FrameworkPropertyMetadata( Icon.None, OnIconChanged ) );
    /// <summary>
    /// IconGeometry can be set directly, but any later change to Icon other than to None overwrites
    /// it.
    /// </summary>
    public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register( nameof( IconGeometry ), typeof( Geometry ), typeof( Avatar ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty ImageProperty = DependencyProperty.Register( nameof( Image ), typeof( ImageSource ), typeof( Avatar ), new FrameworkPropertyMetadata( null ) );
    /// <summary>
    /// Defaults to an empty string rather than null.
    /// </summary>
    public static readonly DependencyProperty InitialsProperty = DependencyProperty.Register( nameof( Initials ), typeof( string ), typeof( Avatar ), new FrameworkPropertyMetadata( string.Empty ) );
    public static readonly DependencyProperty IsClickableProperty = DependencyProperty.Register( nameof( IsClickable ), typeof( bool ), typeof( Avatar ), new FrameworkPropertyMetadata( false ) );

    static Avatar()
    {
      // Makes WPF look up a default style keyed by the Avatar type instead of inheriting
      // UserControl's style.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Avatar ), new FrameworkPropertyMetadata( typeof( Avatar ) ) );
    }

    public Avatar()
    {
      // Each instance gets its own merged copy of the icons dictionary. Constructors run before
      // XAML attribute values are applied, so the icon keys are already reachable when an Icon set
      // in markup fires OnIconChanged.
      Resources.MergedDictionaries.Add( new ResourceDictionary { Source = new System.Uri( "/Veldalin.Design;component/Foundation/Icons.xaml", System.UriKind.Relative ) } );
    }

    public AvatarSize AvatarSize
    {
      get => (AvatarSize)GetValue( AvatarSizeProperty );
      set => SetValue( AvatarSizeProperty, value );
    }

    public AvatarType AvatarType
    {
      get => (AvatarType)GetValue( AvatarTypeProperty );
      set => SetValue( AvatarTypeProperty, value );
    }

    public ICommand Command
    {
      get => (ICommand)GetValue( CommandProperty );
      set => SetValue( CommandProperty, value );
    }

    public object CommandParameter
    {
      get => GetValue( CommandParameterProperty );
      set => SetValue( CommandParameterProperty, value );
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

    public ImageSource Image
    {
      get => (ImageSource)GetValue( ImageProperty );
      set => SetValue( ImageProperty, value );
    }

    public string Initials
    {
      get => (string)GetValue( InitialsProperty );
      set => SetValue( InitialsProperty, value );
    }

    public bool IsClickable
    {
      get => (bool)GetValue( IsClickableProperty );
      set => SetValue( IsClickableProperty, value );
    }

    #region Methods
    /// <summary>
    /// The cast holds because the callback is registered only on IconProperty, whose owner is
    /// Avatar.
    /// </summary>
    private static void OnIconChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( (Avatar)d ).SetIconGeometry( (Icon)e.NewValue );
    }

    private void SetIconGeometry( Icon icon )
    {
      // None skips the lookup and leaves IconGeometry as it was.
      if ( icon == Icon.None ) return;

      // Uses the enum member's name: a member named Star would give the key "Icon.Star".
      var key = $"Icon.{System.Enum.GetName( typeof( Icon ), icon )}";
      // FindResource throws if no resource has the key. The as cast yields null when the resource
      // exists but is not a Geometry.
      IconGeometry = FindResource( key ) as Geometry;
    }
    #endregion
  }
}

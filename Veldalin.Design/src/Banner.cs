/*
 * A banner control that exposes its size, type, title, body text, an optional action button, a
 * dismiss action and a busy flag as dependency properties. The class has no change callbacks and
 * no methods, so it only stores these values for whatever style or bindings read them. Button and
 * dismiss behaviour come in pairs, each an ICommand with its own parameter object. The static
 * constructor routes the control to a default style keyed by Banner rather than the UserControl
 * style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Veldalin.Design
{
  public class Banner : UserControl
  {
    /// <summary>
    /// Defaults to Compact.
    /// </summary>
    public static readonly DependencyProperty BannerSizeProperty = DependencyProperty.Register( nameof( BannerSize ), typeof( BannerSize ), typeof( Banner ), new FrameworkPropertyMetadata( BannerSize.Compact ) );
    /// <summary>
    /// Defaults to Info.
    /// </summary>
    public static readonly DependencyProperty BannerTypeProperty = DependencyProperty.Register( nameof( BannerType ), typeof( BannerType ), typeof( Banner ), new FrameworkPropertyMetadata( BannerType.Info ) );
    /// <summary>
    /// Title and Body default to empty strings rather than null, so string bindings see "" when
    /// nothing is set.
    /// </summary>
    public static readonly DependencyProperty BodyProperty = DependencyProperty.Register( nameof( Body ), typeof( string ), typeof( Banner ), new FrameworkPropertyMetadata( string.Empty ) );
    /// <summary>
    /// ButtonCommand and its parameter default to null, and the class never invokes the command
    /// itself.
    /// </summary>
    public static readonly DependencyProperty ButtonCommandProperty = DependencyProperty.Register( nameof( ButtonCommand ), typeof( ICommand ), typeof( Banner ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty ButtonCommandParameterProperty = DependencyProperty.Register( nameof( ButtonCommandParameter ), typeof( object ), typeof( Banner ), new FrameworkPropertyMetadata( null ) );
    /// <summary>
    /// Unlike Title and Body, ButtonContent defaults to null.
    /// </summary>
    public static readonly DependencyProperty ButtonContentProperty = DependencyProperty.Register( nameof( ButtonContent ), typeof( string ), typeof( Banner ), new FrameworkPropertyMetadata( null ) );
    /// <summary>
    /// The dismiss command is a separate pair from the button command, so each action can carry its
    /// own parameter.
    /// </summary>
    public static readonly DependencyProperty DismissCommandProperty = DependencyProperty.Register( nameof( DismissCommand ), typeof( ICommand ), typeof( Banner ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty DismissCommandParameterProperty = DependencyProperty.Register( nameof( DismissCommandParameter ), typeof( object ), typeof( Banner ), new FrameworkPropertyMetadata( null ) );
    /// <summary>
    /// A plain flag with default false; nothing in this class sets or reads it.
    /// </summary>
    public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register( nameof( IsBusy ), typeof( bool ), typeof( Banner ), new FrameworkPropertyMetadata( false ) );
    /// <summary>
    /// Defaults to false, so dismissal must be turned on explicitly.
    /// </summary>
    public static readonly DependencyProperty IsDismissableProperty = DependencyProperty.Register( nameof( IsDismissable ), typeof( bool ), typeof( Banner ), new FrameworkPropertyMetadata( false ) );
    /// <summary>
    /// Defaults to false and is independent of ButtonContent and ButtonCommand; setting those does
    /// not switch this on.
    /// </summary>
    public static readonly DependencyProperty ShowButtonProperty = DependencyProperty.Register( nameof( ShowButton ), typeof( bool ), typeof( Banner ), new FrameworkPropertyMetadata( false ) );
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( nameof( Title ), typeof( string ), typeof( Banner ), new FrameworkPropertyMetadata( string.Empty ) );

    static Banner()
    {
      // Makes WPF look up a default style keyed by the Banner type.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Banner ), new FrameworkPropertyMetadata( typeof( Banner ) ) );
    }

    public BannerSize BannerSize
    {
      get => (BannerSize)GetValue( BannerSizeProperty );
      set => SetValue( BannerSizeProperty, value );
    }

    public BannerType BannerType
    {
      get => (BannerType)GetValue( BannerTypeProperty );
      set => SetValue( BannerTypeProperty, value );
    }

    public string Body
    {
      get => (string)GetValue( BodyProperty );
      set => SetValue( BodyProperty, value );
    }

    public ICommand ButtonCommand
    {
      get => (ICommand)GetValue( ButtonCommandProperty );
      set => SetValue( ButtonCommandProperty, value );
    }

    public object ButtonCommandParameter
    {
      get => GetValue( ButtonCommandParameterProperty );
      set => SetValue( ButtonCommandParameterProperty, value );
    }

    public string ButtonContent
    {
      get => (string)GetValue( ButtonContentProperty );
      set => SetValue( ButtonContentProperty, value );
    }

    public ICommand DismissCommand
    {
      get => (ICommand)GetValue( DismissCommandProperty );
      set => SetValue( DismissCommandProperty, value );
    }

    public object DismissCommandParameter
    {
      get => GetValue( DismissCommandParameterProperty );
      set => SetValue( DismissCommandParameterProperty, value );
    }

    public bool IsBusy
    {
      get => (bool)GetValue( IsBusyProperty );
      set => SetValue( IsBusyProperty, value );
    }

    public bool IsDismissable
    {
      get => (bool)GetValue( IsDismissableProperty );
      set => SetValue( IsDismissableProperty, value );
    }

    public bool ShowButton
    {
      get => (bool)GetValue( ShowButtonProperty );
      set => SetValue( ShowButtonProperty, value );
    }

    public string Title
    {
      get => (string)GetValue( TitleProperty );
      set => SetValue( TitleProperty, value );
    }
  }
}

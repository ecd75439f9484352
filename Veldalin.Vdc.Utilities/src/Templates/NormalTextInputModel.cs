/*
 * Extends TextBox with dependency properties for an icon, clearing, scrolling, stretching, a
 * placeholder, hover borders, a clear command and a command parameter, and with two focus
 * commands. On GotFocus and LostFocus the matching command stored on the box runs with
 * CommandParameter as its argument, and an unset command is skipped. Unlike the date picker, there
 * is no check for focus staying inside the control, so each focus event reaching the box runs its
 * command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Veldalin.Vdc.Utilities.Templates {
	public class NormalTextInputModel : TextBox {
		#region Properties
		/// <summary>
		/// No metadata is given for these properties, so the flags default to false and Placeholder
		/// to null.
		/// </summary>
		public static readonly DependencyProperty HasIconProperty =
		DependencyProperty.RegisterAttached("HasIcon", typeof(bool), typeof(NormalTextInputModel));

		public static readonly DependencyProperty CanClearProperty =
		DependencyProperty.RegisterAttached("CanClear", typeof(bool), typeof(NormalTextInputModel));

		public static readonly DependencyProperty CanScrollProperty =
		DependencyProperty.RegisterAttached("CanScroll", typeof(bool), typeof(NormalTextInputModel));

		public static readonly DependencyProperty CanStretchProperty =
		DependencyProperty.RegisterAttached("CanStretch", typeof(bool), typeof(NormalTextInputModel));

		public static readonly DependencyProperty PlaceholderProperty =
		DependencyProperty.RegisterAttached("Placeholder", typeof(string), typeof(NormalTextInputModel));

		public static DependencyProperty OnClearProperty =
		DependencyProperty.RegisterAttached("OnClear", typeof(ICommand), typeof(NormalTextInputModel));

		public static readonly DependencyProperty HoverBordersProperty =
		DependencyProperty.RegisterAttached("HoverBorders", typeof(bool), typeof(NormalTextInputModel));

		public static DependencyProperty CommandParameterProperty =
		DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(NormalTextInputModel));

		public static DependencyProperty OnLostFocusProperty =
		DependencyProperty.RegisterAttached("OnLostFocus", typeof(ICommand), typeof(NormalTextInputModel));

		public static DependencyProperty OnGotFocusProperty =
		DependencyProperty.RegisterAttached("OnGotFocus", typeof(ICommand), typeof(NormalTextInputModel));


		public bool HasIcon {
			get { return (bool) GetValue(HasIconProperty); }
			set { SetValue(HasIconProperty, value); }
		}

		public bool CanClear {
			get { return (bool) GetValue(CanClearProperty); }
			set { SetValue(CanClearProperty, value); }
		}

		public bool CanScroll {
			get { return (bool) GetValue(CanScrollProperty); }
			set { SetValue(CanScrollProperty, value); }
		}

		public bool CanStretch {
			get { return (bool) GetValue(CanStretchProperty); }
			set { SetValue(CanStretchProperty, value); }
		}

		public string Placeholder {
			get { return (string) GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}

		public ICommand OnClear {
			get { return (ICommand) GetValue(OnClearProperty); }
			set { SetValue(OnClearProperty, value); }
		}

		/// <summary>
		/// Passed unchanged to both focus commands, so one binding supplies the argument for
		/// entering and for leaving the box.
		/// </summary>
		public object CommandParameter {
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}

		public bool HoverBorders {
			get { return (bool) GetValue(HoverBordersProperty); }
			set { SetValue(HoverBordersProperty, value); }
		}
		#endregion


		/// <summary>
		/// Static setters in the attached-property pattern let markup assign the two focus
		/// commands, which the handlers below read back through GetValue.
		/// </summary>
		public static void SetOnLostFocus(DependencyObject target, ICommand value) {
			target.SetValue(OnLostFocusProperty, value);
		}
		public static void SetOnGotFocus(DependencyObject target, ICommand value) {
			target.SetValue(OnGotFocusProperty, value);
		}
		

		public NormalTextInputModel() {
			GotFocus += OnFocus;
			LostFocus += OnLostFocus;
		}

		/// <summary>
		/// The handler is attached to the box itself, so sender is this instance and the command
		/// comes from its own OnLostFocus value.
		/// </summary>
		private void OnLostFocus(object sender, RoutedEventArgs e) {
			var command = (ICommand) ((UIElement) sender).GetValue(OnLostFocusProperty);
			command?.Execute(CommandParameter);
		}

		/// <summary>
		/// Mirrors the lost-focus handler but reads OnGotFocus; a null command does nothing.
		/// </summary>
		private void OnFocus(object sender, RoutedEventArgs e) {
			var command = (ICommand) ((UIElement) sender).GetValue(OnGotFocusProperty);
			command?.Execute(CommandParameter);
		}
	}
}

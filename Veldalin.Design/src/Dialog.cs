using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Veldalin.Design
{
    [ContentProperty("BodyContent")]
    public partial class Dialog : UserControl
    {
        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="BackCommand"/>
        /// </summary>
		public static readonly DependencyProperty BackCommandProperty =
			DependencyProperty.Register("BackCommand", typeof(ICommand), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnBackCommandChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="BackCommandParameter"/>
        /// </summary>
		public static readonly DependencyProperty BackCommandParameterProperty =
			DependencyProperty.Register("BackCommandParameter", typeof(object), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnBackCommandParameterChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="BodyContent"/>
        /// </summary>
		public static readonly DependencyProperty BodyContentProperty =
			DependencyProperty.Register("BodyContent", typeof(object), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnBodyContentChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="BodyText"/>
        /// </summary>
		public static readonly DependencyProperty BodyTextProperty =
			DependencyProperty.Register("BodyText", typeof(string), typeof(Dialog),
			new FrameworkPropertyMetadata(string.Empty, _OnBodyTextChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="DialogType"/>
        /// </summary>
		public static readonly DependencyProperty DialogTypeProperty =
			DependencyProperty.Register("DialogType", typeof(DialogType), typeof(Dialog),
			new FrameworkPropertyMetadata(DialogType.None, _OnDialogTypeChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="LinkCommand"/>
        /// </summary>
		public static readonly DependencyProperty LinkCommandProperty =
			DependencyProperty.Register("LinkCommand", typeof(ICommand), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnLinkCommandChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="LinkCommandParameter"/>
        /// </summary>
		public static readonly DependencyProperty LinkCommandParameterProperty =
			DependencyProperty.Register("LinkCommandParameter", typeof(object), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnLinkCommandParameterChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="LinkText"/>
        /// </summary>
		public static readonly DependencyProperty LinkTextProperty =
			DependencyProperty.Register("LinkText", typeof(string), typeof(Dialog),
			new FrameworkPropertyMetadata(string.Empty, _OnLinkTextChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="PrimaryButtonCommand"/>
        /// </summary>
		public static readonly DependencyProperty PrimaryButtonCommandProperty =
			DependencyProperty.Register("PrimaryButtonCommand", typeof(ICommand), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnPrimaryButtonCommandChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="PrimaryButtonCommandParameter"/>
        /// </summary>
		public static readonly DependencyProperty PrimaryButtonCommandParameterProperty =
			DependencyProperty.Register("PrimaryButtonCommandParameter", typeof(object), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnPrimaryButtonCommandParameterChanged));


        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="PrimaryButtonContent"/>
        /// </summary>
		public static readonly DependencyProperty PrimaryButtonContentProperty =
			DependencyProperty.Register("PrimaryButtonContent", typeof(object), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnPrimaryButtonContentChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="SecondaryButtonCommand"/>
        /// </summary>
		public static readonly DependencyProperty SecondaryButtonCommandProperty =
			DependencyProperty.Register("SecondaryButtonCommand", typeof(ICommand), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnSecondaryButtonCommandChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="SecondaryButtonCommandParameter"/>
        /// </summary>
		public static readonly DependencyProperty SecondaryButtonCommandParameterProperty =
			DependencyProperty.Register("SecondaryButtonCommandParameter", typeof(object), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnSecondaryButtonCommandParameterChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="SecondaryButtonContent"/>
        /// </summary>
		public static readonly DependencyProperty SecondaryButtonContentProperty =
			DependencyProperty.Register("SecondaryButtonContent", typeof(object), typeof(Dialog),
			new FrameworkPropertyMetadata(null, _OnSecondaryButtonContentChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="SecondaryButtonIsCancel"/>
        /// </summary>
		public static readonly DependencyProperty SecondaryButtonIsCancelProperty =
			DependencyProperty.Register("SecondaryButtonIsCancel", typeof(bool), typeof(Dialog),
			new FrameworkPropertyMetadata(true, _OnSecondaryButtonIsCancelChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="SubtitleText"/>
        /// </summary>
		public static readonly DependencyProperty SubtitleTextProperty =
			DependencyProperty.Register("SubtitleText", typeof(string), typeof(Dialog),
			new FrameworkPropertyMetadata(string.Empty, _OnSubtitleTextChanged));

        /// <summary>
        /// <c>Dependency Property</c> for
        /// <see cref="TitleText"/>
        /// </summary>
		public static readonly DependencyProperty TitleTextProperty =
			DependencyProperty.Register("TitleText", typeof(string), typeof(Dialog),
			new FrameworkPropertyMetadata(string.Empty, _OnTitleTextChanged));

		/// <summary>
		/// The named parts are built from Dialog.xaml by InitializeComponent. Every change callback
		/// writes to those parts, so no property may be set before this call. Default values never
		/// raise a change callback. The starting state therefore comes only from the XAML: every
		/// optional part is Collapsed, and the secondary button has IsCancel="True" to match the
		/// default of SecondaryButtonIsCancel.
		/// </summary>
		public Dialog()
		{
			InitializeComponent();
		}

        /// <summary>
		/// <c>[Get|Set]</c> ICommand that executes when the back button is pressed.
        /// </summary>
		public ICommand BackCommand
		{
			get { return (ICommand)GetValue(BackCommandProperty); }
			set { SetValue(BackCommandProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> Parameter to pass when back button is pressed, if command is ICommand.
        /// </summary>
		public object BackCommandParameter
		{
			get { return GetValue(BackCommandParameterProperty); }
			set { SetValue(BackCommandParameterProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> Content that displays in the body of the dialog.
        /// </summary>
		public object BodyContent
		{
			get { return GetValue(BodyContentProperty); }
			set { SetValue(BodyContentProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> String that displays in the body of the dialog.
        /// </summary>
		public string BodyText
		{
			get { return (string)GetValue(BodyTextProperty); }
			set { SetValue(BodyTextProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> The <see cref="DialogType"/> of the dialog.
        /// </summary>
		public DialogType DialogType
		{
			get { return (DialogType)GetValue(DialogTypeProperty); }
			set { SetValue(DialogTypeProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> ICommand that executes when the link is pressed.
        /// </summary>
		public ICommand LinkCommand
		{
			get { return (ICommand)GetValue(LinkCommandProperty); }
			set { SetValue(LinkCommandProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> Parameter to pass when link is pressed, if command is ICommand.
        /// </summary>
		public object LinkCommandParameter
		{
			get { return GetValue(LinkCommandParameterProperty); }
			set { SetValue(LinkCommandParameterProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> String that displays in the link label below the dialog body.
        /// </summary>
		public string LinkText
		{
			get { return (string)GetValue(LinkTextProperty); }
			set { SetValue(LinkTextProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> ICommand that executes when the primary button is pressed.
        /// </summary>
		public ICommand PrimaryButtonCommand
		{
			get { return (ICommand)GetValue(PrimaryButtonCommandProperty); }
			set { SetValue(PrimaryButtonCommandProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> Parameter to pass when primary button is pressed, if command is ICommand.
        /// </summary>
		public object PrimaryButtonCommandParameter
		{
			get { return GetValue(PrimaryButtonCommandParameterProperty); }
			set { SetValue(PrimaryButtonCommandParameterProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> Content that displays in the primary button of the dialog.
        /// </summary>
		public object PrimaryButtonContent
		{
			get { return GetValue(PrimaryButtonContentProperty); }
			set { SetValue(PrimaryButtonContentProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> ICommand that executes when the secondary button is pressed.
        /// </summary>
		public ICommand SecondaryButtonCommand
		{
			get { return (ICommand)GetValue(SecondaryButtonCommandProperty); }
			set { SetValue(SecondaryButtonCommandProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> Parameter to pass when secondary button is pressed, if command is ICommand.
        /// </summary>
		public object SecondaryButtonCommandParameter
		{
			get { return GetValue(SecondaryButtonCommandParameterProperty); }
			set { SetValue(SecondaryButtonCommandParameterProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> Content that displays in the secondary button of the dialog.
        /// </summary>
		public object SecondaryButtonContent
		{
			get { return GetValue(SecondaryButtonContentProperty); }
			set { SetValue(SecondaryButtonContentProperty, value); }
		}

        /// <summary>
		/// <c>Default:</c> True
		/// <para></para>
		/// <c>[Get|Set]</c> Determines whether the secondary button is used to cancel (IsCancel property, using it to close/dissmiss the dialog or not).
        /// </summary>
		public bool SecondaryButtonIsCancel
		{
			get { return (bool)GetValue(SecondaryButtonIsCancelProperty); }
			set { SetValue(SecondaryButtonIsCancelProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> String that displays in the subtitle of the dialog.
        /// </summary>
		public string SubtitleText
		{
			get { return (string)GetValue(SubtitleTextProperty); }
			set { SetValue(SubtitleTextProperty, value); }
		}

        /// <summary>
		/// <c>[Get|Set]</c> String that displays in the title of the dialog.
        /// </summary>
		public string TitleText
		{
			get { return (string)GetValue(TitleTextProperty); }
			set { SetValue(TitleTextProperty, value); }
		}

        /// <summary>
		/// Notifies that the <see cref="BackCommand"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommand">Previous ICommand.</param>
        /// <param name="newCommand">New ICommand.</param>
		protected virtual void OnBackCommandChanged(ICommand oldCommand, ICommand newCommand)
		{
			// Setting the command also lets the button follow the command's CanExecute. Whether
			// the back button is shown depends only on DialogType, not on whether a command is
			// set.
			DialogBack.Command = newCommand;
		}

        /// <summary>
		/// Notifies that the <see cref="BackCommandParameter"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommandParameter">Previous CommandParameter.</param>
        /// <param name="newCommandParameter">New CommandParameter.</param>
		protected virtual void OnBackCommandParameterChanged(object oldCommandParameter, object newCommandParameter)
		{
			DialogBack.CommandParameter = newCommandParameter;
		}

        /// <summary>
		/// Notifies that the <see cref="BodyContent"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldContent">Previous Content.</param>
        /// <param name="newContent">New Content.</param>
		protected virtual void OnBodyContentChanged(object oldContent, object newContent)
		{
			// Both the presenter and the text block sit in the same body panel. Either one, both
			// or neither can be visible at once.
			DialogBodyContent.Content = newContent;
			// Only null hides the presenter. Any non-null object, even an empty string, makes it
			// visible and keeps the body panel open.
			DialogBodyContent.Visibility = newContent == null ? Visibility.Collapsed : Visibility.Visible;

			// This runs after this part's own Visibility is set, because the panel check reads the
			// parts' Visibility values.
			_UpdateBodyPanelVisibility();
		}

        /// <summary>
		/// Notifies that the <see cref="BodyText"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldText">Previous Text.</param>
        /// <param name="newText">New Text.</param>
		protected virtual void OnBodyTextChanged(string oldText, string newText)
		{
			DialogBody.Text = newText;
			// Both null and "" count as no text. Whitespace such as " " still counts as text and
			// shows the block.
			DialogBody.Visibility = string.IsNullOrEmpty(newText) ? Visibility.Collapsed : Visibility.Visible;

			// This must follow the line above, since the panel check reads DialogBody.Visibility.
			_UpdateBodyPanelVisibility();
		}

        /// <summary>
		/// Notifies that the <see cref="DialogType"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldType">Previous DialogType.</param>
        /// <param name="newType">New DialogType.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This is a switch. Complexity of 6 is fine.")]
		protected virtual void OnDialogTypeChanged(DialogType oldType, DialogType newType)
		{
			// Each case sets the icon style and both visibilities, so a change between any two
			// types leaves no leftover state. Only None and Back hide the icon. Only Back shows
			// the back button.
			switch (newType)
			{
				// Any value not listed leaves the icon and back button exactly as the previous
				// type left them.
				default:
					return;
				case DialogType.None:
					// FindResource throws if the key cannot be found from this control. The "as
					// Style" cast turns a found non-Style resource into null, which clears the
					// icon style.
					DialogIcon.Style = FindResource("Dialog.Icon.Base") as Style;
					DialogIcon.Visibility = Visibility.Collapsed;
					DialogBack.Visibility = Visibility.Collapsed;
					return;
				case DialogType.Back:

					// The back button takes the icon's slot in the header, so the icon is reset
					// and hidden here.
					DialogIcon.Style = FindResource("Dialog.Icon.Base") as Style;
					DialogIcon.Visibility = Visibility.Collapsed;
					DialogBack.Visibility = Visibility.Visible;
					return;
				case DialogType.Error:
					DialogIcon.Style = FindResource("Dialog.Icon.Error") as Style;
					DialogIcon.Visibility = Visibility.Visible;
					DialogBack.Visibility = Visibility.Collapsed;
					return;
				case DialogType.Info:
					DialogIcon.Style = FindResource("Dialog.Icon.Info") as Style;
					DialogIcon.Visibility = Visibility.Visible;
					DialogBack.Visibility = Visibility.Collapsed;
					return;
				case DialogType.Success:
					DialogIcon.Style = FindResource("Dialog.Icon.Success") as Style;
					DialogIcon.Visibility = Visibility.Visible;
					DialogBack.Visibility = Visibility.Collapsed;
					return;
				case DialogType.Warning:
					DialogIcon.Style = FindResource("Dialog.Icon.Warning") as Style;
					DialogIcon.Visibility = Visibility.Visible;
					DialogBack.Visibility = Visibility.Collapsed;
					return;
			}
		}

        /// <summary>
		/// Notifies that the <see cref="LinkCommand"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommand">Previous ICommand.</param>
        /// <param name="newCommand">New ICommand.</param>
		protected virtual void OnLinkCommandChanged(ICommand oldCommand, ICommand newCommand)
		{
			DialogLink.Command = newCommand;
		}

        /// <summary>
		/// Notifies that the <see cref="LinkCommandParameter"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommandParameter">Previous CommandParameter.</param>
        /// <param name="newCommandParameter">New CommandParameter.</param>
		protected virtual void OnLinkCommandParameterChanged(object oldCommandParameter, object newCommandParameter)
		{
			DialogLink.CommandParameter = newCommandParameter;
		}

        /// <summary>
		/// Notifies that the <see cref="LinkText"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldText">Previous Text.</param>
        /// <param name="newText">New Text.</param>
		protected virtual void OnLinkTextChanged(string oldText, string newText)
		{
			// Only the container's Visibility is toggled. The hyperlink stays active inside it,
			// but it cannot be clicked while the container is collapsed.
			DialogLinkContent.Text = newText;
			DialogLinkContainer.Visibility = string.IsNullOrEmpty(newText) ? Visibility.Collapsed : Visibility.Visible;

			// This must follow the Visibility change above, since the panel check reads
			// DialogLinkContainer.Visibility.
			_UpdateBodyPanelVisibility();
		}

        /// <summary>
		/// Notifies that the <see cref="PrimaryButtonCommand"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommand">Previous ICommand.</param>
        /// <param name="newCommand">New ICommand.</param>
		protected virtual void OnPrimaryButtonCommandChanged(ICommand oldCommand, ICommand newCommand)
		{
			DialogPrimaryButton.Command = newCommand;
		}

        /// <summary>
		/// Notifies that the <see cref="PrimaryButtonCommandParameter"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommandParameter">Previous CommandParameter.</param>
        /// <param name="newCommandParameter">New CommandParameter.</param>
		protected virtual void OnPrimaryButtonCommandParameterChanged(object oldCommandParameter, object newCommandParameter)
		{
			DialogPrimaryButton.CommandParameter = newCommandParameter;
		}

        /// <summary>
		/// Notifies that the <see cref="PrimaryButtonContent"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldContent">Previous Content.</param>
        /// <param name="newContent">New Content.</param>
		protected virtual void OnPrimaryButtonContentChanged(object oldContent, object newContent)
		{
			DialogPrimaryButton.Content = newContent;
			// Only null hides the button. A command alone without content leaves the button
			// collapsed.
			DialogPrimaryButton.Visibility = newContent == null ? Visibility.Collapsed : Visibility.Visible;

			// This must follow the Visibility change above, since the footer check reads the
			// button's Visibility.
			_UpdateFooterPanelVisibility();
		}

        /// <summary>
		/// Notifies that the <see cref="SecondaryButtonCommand"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommand">Previous ICommand.</param>
        /// <param name="newCommand">New ICommand.</param>
		protected virtual void OnSecondaryButtonCommandChanged(ICommand oldCommand, ICommand newCommand)
		{
			DialogSecondaryButton.Command = newCommand;
		}

        /// <summary>
		/// Notifies that the <see cref="SecondaryButtonCommandParameter"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldCommandParameter">Previous CommandParameter.</param>
        /// <param name="newCommandParameter">New CommandParameter.</param>
		protected virtual void OnSecondaryButtonCommandParameterChanged(object oldCommandParameter, object newCommandParameter)
		{
			DialogSecondaryButton.CommandParameter = newCommandParameter;
		}

        /// <summary>
		/// Notifies that the <see cref="SecondaryButtonContent"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldContent">Previous Content.</param>
        /// <param name="newContent">New Content.</param>
		protected virtual void OnSecondaryButtonContentChanged(object oldContent, object newContent)
		{
			DialogSecondaryButton.Content = newContent;
			// Only null hides the button. Because this button is IsCancel by default, Escape acts
			// on it once it is shown.
			DialogSecondaryButton.Visibility = newContent == null ? Visibility.Collapsed : Visibility.Visible;

			_UpdateFooterPanelVisibility();
		}

        /// <summary>
		/// Notifies that the <see cref="SecondaryButtonIsCancel"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="isCancel">The Flag indicating if Dialog Secondary Button is cancel or not</param>
		protected virtual void OnSecondaryButtonIsCancelChanged(bool isCancel)
		{
			// With IsCancel true, the Escape key activates this button. In a window shown modally,
			// it also closes the window with a false result.
			DialogSecondaryButton.IsCancel = isCancel;
		}

        /// <summary>
		/// Notifies that the <see cref="SubtitleText"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldText">Previous Text.</param>
        /// <param name="newText">New Text.</param>
		protected virtual void OnSubtitleTextChanged(string oldText, string newText)
		{
			DialogSubtitle.Text = newText;
			// Null or "" collapses the subtitle row. The title is never hidden, even when it is
			// empty.
			DialogSubtitle.Visibility = string.IsNullOrEmpty(newText) ? Visibility.Collapsed : Visibility.Visible;
		}

        /// <summary>
		/// Notifies that the <see cref="TitleText"/> property has been updated and ready to action.
        /// </summary>
        /// <param name="oldText">Previous Text.</param>
        /// <param name="newText">New Text.</param>
		protected virtual void OnTitleTextChanged(string oldText, string newText)
		{
			DialogTitle.Text = newText;
		}

        /// <summary>
        /// Updates the Visibility value of <see cref="DialogBodyPanel"/>.
        /// </summary>
		private void _UpdateBodyPanelVisibility()
		{
			// The panel stays open while any one of text, content or link is visible. It collapses
			// only when all three are Collapsed. Callers must set their own part's Visibility
			// before calling this.
			DialogBodyPanel.Visibility = (DialogBody.Visibility == Visibility.Collapsed)
				&& DialogBodyContent.Visibility == Visibility.Collapsed
				&& DialogLinkContainer.Visibility == Visibility.Collapsed
				? Visibility.Collapsed
				: Visibility.Visible;
		}

        /// <summary>
        /// Updates the Visibility value of <see cref="DialogFooterPanel"/>.
        /// </summary>
		private void _UpdateFooterPanelVisibility()
		{
			// The footer collapses only when both buttons are Collapsed. Callers must set the
			// button's Visibility first.
			DialogFooterPanel.Visibility = (DialogPrimaryButton.Visibility == Visibility.Collapsed)
				&& DialogSecondaryButton.Visibility == Visibility.Collapsed
				? Visibility.Collapsed
				: Visibility.Visible;
		}

        /// <summary>
        /// These static trampolines forward to the instance virtuals, so subclasses can override
        /// the reaction. The casts rely on each property's registered type.
        /// </summary>
        private static void _OnBackCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnBackCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        private static void _OnBackCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnBackCommandParameterChanged(e.OldValue, e.NewValue);
        }

        private static void _OnBodyContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnBodyContentChanged(e.OldValue, e.NewValue);
        }

        private static void _OnBodyTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnBodyTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        private static void _OnDialogTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnDialogTypeChanged((DialogType)e.OldValue, (DialogType)e.NewValue);
        }

        private static void _OnLinkCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnLinkCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        private static void _OnLinkCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnLinkCommandParameterChanged(e.OldValue, e.NewValue);
        }

        private static void _OnLinkTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnLinkTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        private static void _OnPrimaryButtonCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnPrimaryButtonCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        private static void _OnPrimaryButtonCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnPrimaryButtonCommandParameterChanged(e.OldValue, e.NewValue);
        }

        private static void _OnPrimaryButtonContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnPrimaryButtonContentChanged(e.OldValue, e.NewValue);
        }

        private static void _OnSecondaryButtonCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnSecondaryButtonCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        private static void _OnSecondaryButtonCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnSecondaryButtonCommandParameterChanged(e.OldValue, e.NewValue);
        }

        private static void _OnSecondaryButtonContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnSecondaryButtonContentChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Only the new value is forwarded, because the bool old value is not needed.
        /// </summary>
        private static void _OnSecondaryButtonIsCancelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnSecondaryButtonIsCancelChanged((bool)e.NewValue);
        }

        private static void _OnSubtitleTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnSubtitleTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        private static void _OnTitleTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Dialog)d).OnTitleTextChanged((string)e.OldValue, (string)e.NewValue);
        }

	}
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Veldalin.Vdc.Navisworks.Views
{
    /// <summary>
    /// Attached command run when the user changes a selector's selection or a date picker's date,
    /// so the view models' *Changed commands (inline saves, area picks) fire from the views.
    /// </summary>
    public static class ChangedCommand
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(ChangedCommand), new PropertyMetadata(null, OnCommandChanged));

        public static ICommand GetCommand(DependencyObject element) => (ICommand)element.GetValue(CommandProperty);

        public static void SetCommand(DependencyObject element, ICommand value) => element.SetValue(CommandProperty, value);

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null || e.NewValue == null) return;
            if (d is DatePicker datePicker)
            {
                datePicker.SelectedDateChanged += (s, _) => { if (datePicker.IsDropDownOpen || IsUserChange(datePicker)) Run(datePicker); };
            }
            else if (d is Selector selector)
            {
                selector.SelectionChanged += (s, _) => { if (IsUserChange(selector)) Run(selector); };
            }
        }

        /// <summary>
        /// Only the user's picks run the command: changes made while the control is neither
        /// focused nor capturing the mouse (bindings filling it) are skipped.
        /// </summary>
        private static bool IsUserChange(UIElement element) => element.IsKeyboardFocusWithin || element.IsMouseCaptureWithin;

        private static void Run(DependencyObject d)
        {
            var command = GetCommand(d);
            if (command != null && command.CanExecute(null)) command.Execute(null);
        }
    }
}

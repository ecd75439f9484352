/*
 * A ComboBox that stores a DropdownType value, Primary by default, and takes its default style
 * from one keyed on Dropdown's own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Design
{
    public class Dropdown : ComboBox
    {
        /// <summary>
        /// No change callback is registered, so setting DropdownType runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty DropdownTypeProperty =
            DependencyProperty.Register("DropdownType", typeof(DropdownType), typeof(Dropdown),
            new FrameworkPropertyMetadata(DropdownType.Primary));

        static Dropdown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Dropdown), new FrameworkPropertyMetadata(typeof(Dropdown)));
        }

        public DropdownType DropdownType
        {
            get { return (DropdownType)GetValue(DropdownTypeProperty); }
            set { SetValue(DropdownTypeProperty, value); }
        }
    }
}

/*
 * Extends ButtonModel with two image dependency properties, PathIcon and PathIconHover, for a
 * template to show; like the base, the wrappers only forward to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Media;

namespace Veldalin.Vdc.Utilities.Templates
{
    public class ButtonModelIcon : ButtonModel
    {
        /// <summary>
        /// Neither property passes metadata, so both read null until set.
        /// </summary>
        public static readonly DependencyProperty PathIconProperty =
            DependencyProperty.RegisterAttached("PathIcon", typeof(ImageSource), typeof(ButtonModelIcon));

        public static readonly DependencyProperty PathIconHoverProperty =
            DependencyProperty.RegisterAttached("PathIconHover", typeof(ImageSource),
                typeof(ButtonModelIcon));

        public ImageSource PathIcon
        {
            get { return (ImageSource)this.GetValue(PathIconProperty); }
            set { this.SetValue(PathIconProperty, value); }
        }

        public ImageSource PathIconHover
        {
            get { return (ImageSource)this.GetValue(PathIconHoverProperty); }
            set { this.SetValue(PathIconHoverProperty, value); }
        }
    }
}

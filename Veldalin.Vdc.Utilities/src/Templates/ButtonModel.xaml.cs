/*
 * Button subclass adding two dependency properties, IsLoading (default false) and PathSpinner, for
 * templates and bindings; the CLR properties only wrap GetValue and SetValue.
 */
namespace Veldalin.Vdc.Utilities.Templates
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class ButtonModel : Button
    {
        /// <summary>
        /// Registered with RegisterAttached, so it can also be set on elements that are not
        /// ButtonModel.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.RegisterAttached("IsLoading", typeof(bool), typeof(ButtonModel),
                new PropertyMetadata(false));

        public static readonly DependencyProperty PathSpinnerProperty =
            DependencyProperty.RegisterAttached("PathSpinner", typeof(DrawingImage), typeof(ButtonModel));

        public bool IsLoading
        {
            get { return (bool)this.GetValue(IsLoadingProperty); }
            set { this.SetValue(IsLoadingProperty, value); }
        }

        public DrawingImage PathSpinner
        {
            get { return (DrawingImage)this.GetValue(PathSpinnerProperty); }
            set { this.SetValue(PathSpinnerProperty, value); }
        }
    }
}

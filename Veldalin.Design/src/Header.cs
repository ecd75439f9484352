/*
 * A ContentControl that adds an Avatar property, null by default, and takes its default style from
 * one keyed on Header's own type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Design
{
    public class Header : ContentControl
    {
        public static readonly DependencyProperty AvatarProperty = DependencyProperty.Register(
            "Avatar",
            typeof(Avatar),
            typeof(Header),
            new FrameworkPropertyMetadata(null));

        static Header()
        {
            // Without this override the control would keep ContentControl's default style key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Header), new FrameworkPropertyMetadata(typeof(Header)));
        }

        public Avatar Avatar
        {
            get { return (Avatar)GetValue(AvatarProperty); }
            set { SetValue(AvatarProperty, value); }
        }
    }
}

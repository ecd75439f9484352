/*
 * Content control that carries a VeldalinUser in a User dependency property, so templates can bind
 * to it.
 */
using System.Windows;
using System.Windows.Controls;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.Templates
{
    public class UserInfoPopupModel : ContentControl
    {
        /// <summary>
        /// Registered as attached, but read and written here only through the instance property
        /// below.
        /// </summary>
        public static readonly DependencyProperty UserProperty =
            DependencyProperty.RegisterAttached("User", typeof(VeldalinUser), typeof(UserInfoPopupModel));

        public VeldalinUser User
        {
            get { return (VeldalinUser)GetValue(UserProperty); }
            set { SetValue(UserProperty, value); }
        }
    }
}

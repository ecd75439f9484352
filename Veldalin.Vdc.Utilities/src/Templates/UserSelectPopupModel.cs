/*
 * Turns a mouse-button release inside a popup into a selection command. Setting Items hooks the
 * parent Popup's Opened event, and each opening hooks MouseLeftButtonUp on this control. Each
 * release finds the ListBox in the template and passes its SelectedItem to OnSelect. The static
 * handlers are removed before being added, so repeated changes or openings leave one subscription
 * each.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.Templates
{
    public class UserSelectPopupModel : ContentControl
    {
        public static DependencyProperty OnSelectProperty =
            DependencyProperty.RegisterAttached("OnSelect", typeof(ICommand), typeof(UserSelectPopupModel));

        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.RegisterAttached("Items", typeof(ObservableCollection<VeldalinUser>), typeof(UserSelectPopupModel),
                new PropertyMetadata(null, ItemsPropertyChanged));

        public ICommand OnSelect
        {
            get { return (ICommand)GetValue(OnSelectProperty); }
            set { SetValue(OnSelectProperty, value); }
        }

        public ObservableCollection<VeldalinUser> Items
        {
            get { return (ObservableCollection<VeldalinUser>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Runs on every Items change, including a change to null, and needs the control to be the
        /// direct Child of a Popup by then.
        /// </summary>
        private static void ItemsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs d)
        {
            var popup = (Popup)((UserSelectPopupModel)sender).Parent;
            // Assign the OnPopupOpened to handle the MouseLeftButtonUp on the child of the popup.
            popup.Opened -= OnPopupOpened;
            popup.Opened += OnPopupOpened;
        }

        /// <summary>
        /// The sender is the Popup hooked in ItemsPropertyChanged, and its Child is expected to be
        /// this control.
        /// </summary>
        private static void OnPopupOpened(object sender, EventArgs d)
        {
            var popupModel = (UserSelectPopupModel)((Popup)sender).Child;
            popupModel.MouseLeftButtonUp -= OnListBoxClick;
            popupModel.MouseLeftButtonUp += OnListBoxClick;
        }

        private static void OnListBoxClick(object sender, MouseButtonEventArgs d)
        {
            var userPopupModel = (UserSelectPopupModel)sender;
            // Expects the template root to be a ContentPresenter whose first visual child is the
            // ListBox.
            var contentPresenter = (ContentPresenter)userPopupModel.GetVisualChild(0);
            if (contentPresenter == null)
                return;
            var listBox = (ListBox)VisualTreeHelper.GetChild(contentPresenter, 0);
            // Needs OnSelect to be set, and a null SelectedItem is passed on unchanged.
            userPopupModel.OnSelect.Execute(listBox.SelectedItem);
        }
    }
}

/*
 * Extends the WPF DatePicker with dependency properties for clearing, hover borders, a
 * placeholder, validity and a change command, plus a ClearSelection command that resets the date
 * to null. When keyboard focus leaves the whole picker, the command stored in OnChange runs, so a
 * bound view model can react once editing ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Veldalin.Vdc.Utilities.Templates {
	public class DatePickerAModel : DatePicker {
		#region Properties
		public static readonly DependencyProperty CanClearProperty =
		DependencyProperty.RegisterAttached("CanClear", typeof(bool), typeof(DatePickerAModel),
		new PropertyMetadata(false));

		public static readonly DependencyProperty HoverBordersProperty =
		DependencyProperty.RegisterAttached("HoverBorders", typeof(bool), typeof(DatePickerAModel),
		new PropertyMetadata(false));

		public static readonly DependencyProperty PlaceholderProperty =
		DependencyProperty.RegisterAttached("Placeholder", typeof(string), typeof(DatePickerAModel));

		public static readonly DependencyProperty OnChangeProperty =
		DependencyProperty.RegisterAttached("OnChange", typeof(ICommand), typeof(DatePickerAModel));

		/// <summary>
		/// Defaults to true, unlike the flags above which default to false, so a picker counts as
		/// valid until something sets it otherwise.
		/// </summary>
		public static readonly DependencyProperty IsValidProperty =
		DependencyProperty.RegisterAttached("IsValid", typeof(bool), typeof(DatePickerAModel),
		new PropertyMetadata(true));

		public RelayCommand ClearSelection { get; }

		public bool CanClear {
			get { return (bool) GetValue(CanClearProperty); }
			set { SetValue(CanClearProperty, value); }
		}

		public bool HoverBorders {
			get { return (bool) GetValue(HoverBordersProperty); }
			set { SetValue(HoverBordersProperty, value); }
		}

		public bool IsValid {
			get { return (bool) GetValue(IsValidProperty); }
			set { SetValue(IsValidProperty, value); }
		}

		public ICommand OnChange {
			get { return (ICommand) GetValue(OnChangeProperty); }
			set { SetValue(OnChangeProperty, value); }
		}

		public string Placeholder {
			get { return (string) GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}
		#endregion


		public DatePickerAModel() {
			ClearSelection = new RelayCommand(obj => {
				SelectedDate = null;
			});

			// LostFocus is a routed event that also arrives from inner parts such as the text box,
			// which is why the handler checks focus before acting.
			LostFocus += OnLostFocus;
		}


		private void OnLostFocus(object sender, EventArgs e) {
			// Skips focus moving between the picker's own parts; only leaving the picker entirely
			// runs OnChange, with the event args as its parameter.
			if (IsKeyboardFocusWithin) return;
			var command = (ICommand) ((UIElement) sender).GetValue(OnChangeProperty);
			command?.Execute(e);
		}
	}
}

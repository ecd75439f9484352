/*
 * A Button carrying a string ActiveTab value, empty by default, that bindings or templates can
 * compare against; it adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Vdc.Utilities.Templates {
	public class TabModel : Button {
		#region Properties
		public static readonly DependencyProperty ActiveTabProperty =
		DependencyProperty.RegisterAttached("ActiveTab", typeof(string), typeof(TabModel),
		new FrameworkPropertyMetadata(""));

		public string ActiveTab {
			get { return (string) GetValue(ActiveTabProperty); }
			set { SetValue(ActiveTabProperty, value); }
		}
		#endregion
	}
}

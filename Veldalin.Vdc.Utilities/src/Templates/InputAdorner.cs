/*
 * Draws a text label inside the right edge of an adorned element, vertically centered, in a fixed
 * grey 13-unit Roboto font; hit testing is off so clicks reach the element beneath.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Veldalin.Vdc.Utilities.Templates {
	public class InputAdorner : Adorner {
		#region Properties
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register
		("Text", typeof(String), typeof(InputAdorner), new FrameworkPropertyMetadata(String.Empty));

		public String Text {
			get { return (String) GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		#endregion

		
		public InputAdorner(UIElement adornedElement) : base(adornedElement) {
			IsHitTestVisible = false;
		}


		protected override void OnRender(DrawingContext drawingContext) {
			var brush = new SolidColorBrush(Color.FromRgb(106, 118, 124));
			var fontSize = 13;
			var typeface = new Typeface("Roboto");
			// The element's pixels-per-dip makes the text scale with the monitor's DPI.
			var dpi = VisualTreeHelper.GetDpi(AdornedElement).PixelsPerDip;
			var formattedText = new FormattedText(Text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface, fontSize, brush, dpi);

			var adorned = new Rect(AdornedElement.RenderSize);

			// Right-aligns with a 12-unit gap and centers vertically: for a 200 by 30 element and
			// text 50 wide and 16 high, the text starts at (138, 7).
			var x = adorned.Right - 12 - formattedText.Width;
			var y = (adorned.Height - formattedText.Height) / 2;

			drawingContext.DrawText(formattedText, new Point(x, y));
		}
	}
}

using System;
using System.Windows;
using System.Windows.Data;

namespace DispManager.ValueConverter {
	/// <summary>
	/// Makes Not.
	/// </summary>
	[ValueConversion(typeof(bool), typeof(bool))]
	public class BoolNotConverter : IValueConverter {
		/// <summary>
		/// Converts values.
		/// </summary>
		/// <param name="value">Source must be of type boolean.</param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns>Target is of type boolean.</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Check data type of value
			if(!(value is bool)) return DependencyProperty.UnsetValue;
			return !(bool)value;
		}

		/// <summary>
		/// ConvertBack values.
		/// </summary>
		/// <param name="value">Target must be of type boolean.</param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns>Source is of type boolean.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Check data type of value
			if(!(value is bool)) return DependencyProperty.UnsetValue;
			// The same negation in reverse, which makes the converter usable for two-way bindings.
			return !(bool)value;
		}
	}
}

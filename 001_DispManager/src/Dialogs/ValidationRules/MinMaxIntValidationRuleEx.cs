using System;
using System.Resources;
using System.Windows.Controls;

namespace DispManager.Dialogs.ValidationRules {
	/// <summary>
	/// Restricts the value of integer textbox to the  value range specified out of 
	/// the associated IntRange object.
	/// </summary>
	public class MinMaxIntValidationRuleEx : ValidationRule {
		/// <summary>
		/// Initializes a new instance of the MinMaxIntValidationRuleEx class.
		/// </summary>
		public MinMaxIntValidationRuleEx() {
		}


		/// <summary>
		/// Gets the IntRange object specifying the value restriction.
		/// </summary>
		public IntRange Range { get; set; }

		/// <summary>
		/// Checks if the passed value conforms with value restriction of the associated IntRange object.
		/// </summary>
		/// <param name="value">The value to be checked.</param>
		/// <param name="cultureInfo">Culture specific information.</param>
		/// <returns>A valid value result if the value is accepted, otherwise an invalid value result is returned.</returns>
		public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {

			string message = "";
			// Range must be set before validation, otherwise this throws NullReferenceException.
			int min = Range.Min;
			int max = Range.Max;

			int val;
			// A null value throws here. Text that cannot be parsed as Int32, including values
			// beyond its range, fails as "not an integer".
			if(!int.TryParse(value.ToString(), out val)) {
				message = _res.GetString("msgErrNoInt");
			} else if(val < min) {
				message = String.Format(_res.GetString("msgErrMinEqu"), min);
			} else if(val > max) {
				message = String.Format(_res.GetString("msgErrMaxEqu"), max);
			}
			// An empty message means that every check passed.
			if(message == string.Empty) {
				return ValidationResult.ValidResult;
			}

			return new ValidationResult(false, message);
		}

		/// <summary>
		/// Resource manager for local language strings.
		/// </summary>
		private static ResourceManager _res = new ResourceManager(
			"DispManager.Resources.LanguageResources.Local.MinMaxIntValidationRuleExRes", 
			typeof(App).Assembly);
	}
}

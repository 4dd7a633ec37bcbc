using System.Text;
using System.Windows.Controls;
using System.Globalization;
using System.Resources;

namespace DispManager.Dialogs.ValidationRules {
	/// <summary>
	/// Checks if the user typed a number.
	/// </summary>
	internal class UintStringValidationRule : ValidationRule {
		/// <summary>
		/// Checks if the passed value consists of digits only, optionally led by a plus sign.
		/// </summary>
		/// <param name="value">The value to be checked.</param>
		/// <param name="cultureInfo">Culture specific information.</param>
		/// <returns>A valid value result if the value is accepted, otherwise an invalid value result is returned.</returns>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
			string message = "";

			string s = value as string;
			// Check if string is not null.
			if(s == null) {
				// A null or non-string value is rejected.
				message = _res.GetString("msgErrNoNumber");
			} else {
				// Characters outside ASCII become '?' and are rejected as non-digits.
				byte[] input = Encoding.ASCII.GetBytes(s);
				for(int i = 0; i < input.Length; i++) {
					// The range 48 to 57 holds the ASCII digits '0' to '9'.
					if(input[i] < 48 || input[i] > 57) {
						if(i != 0) {
							message = _res.GetString("msgErrNoNumber");
							break;
						} else {
							// Only the first character may be a '+', code 43. An empty string and
							// a lone "+" both pass, since nothing else is checked.
							if(input[i] != 43) {
								message = _res.GetString("msgErrNoNumber");
								break;
							}
						}
					}
				}
			}
			if(message == string.Empty) {
				return ValidationResult.ValidResult;
			} else {
				return new ValidationResult(false, message);
			}
		}

		/// <summary>
		/// Resource manager for local language strings.
		/// </summary>
		private static ResourceManager _res = new ResourceManager(
			"DispManager.Resources.LanguageResources.Local.UintStringValidationRuleRes",
			typeof(App).Assembly);
	}
}

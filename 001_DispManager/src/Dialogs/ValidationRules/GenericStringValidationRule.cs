using System.Globalization;
using System.Resources;
using System.Windows.Controls;

namespace DispManager.Dialogs.ValidationRules
{
	// This class represents a validation rule that asserts that
	// a string does not contain leadning spaces.
	// This class acts as a base class for validation rules for specific
	// conditions.
	public class GenericStringValidationRule : ValidationRule
	{
		/// <summary>
		/// Valid means not null, not empty and not starting with a space. Only a leading blank is
		/// checked; trailing spaces and tabs pass.
		/// </summary>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// Make result empty first
			string result = "";

			//
			// Check if proid string contains leading spaces
			// Empty string also generates invalid
			//
			if((value == null) || (string.IsNullOrEmpty(value.ToString())))
			{
				// Value is null or empty
				result = _res.GetString("msgErrEmptyInput");
			}
			else if((value.ToString()[0]).Equals(' '))
			{
				// String cannot begin with a blank
				result = _res.GetString("msgErrLeadingSpaces");
			}

			// Check if input valid
			if(result == string.Empty)
			{
				// Data valid
				return ValidationResult.ValidResult;
			}
			else
			{
				// Return error message
				return new ValidationResult(false, result);
			}
		}


		// Resource file
		private static ResourceManager _res =
			new ResourceManager("DispManager.Resources.LanguageResources.Local.GenericStringValidationRuleRes", typeof(App).Assembly);	
	}
}

using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows.Controls;

namespace DispManager.Dialogs.ValidationRules
{
    /// <summary>
    /// MinMaxIntValidationRule is a WPF-ValidationRule 
    /// validates that an integer is not smaller than min border and not larger than max border
    /// </summary>
    public class MinMaxIntValidationRule : ValidationRule
    {
        /// <summary>
        /// Gets or sets the min border
        /// </summary>
        public int Min { get; set; }

        /// <summary>
        /// Gets or sets the max border
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        /// Overrides ValidationRule.Validate
        /// </summary>
        /// <param name="value">The ComponentModel of the control that item bind to</param>
        /// <param name="cultureInfo">Not supported at this time</param>
        /// <returns>Returns the valid result</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The rule returns ValidResult only when no message was set. A value that is not an
            // integer, such as "abc" or "1.5", gets the msgErrNoInt message.
            string _errMsg = "";
            int _intValue;
            // A null value throws here before parsing is tried.
            if (  (Int32.TryParse(value.ToString(), out _intValue)) == false )
            {
                _errMsg = _res.GetString("msgErrNoInt");
            }
            else if ( _intValue < Min )
            {
                // The message is given Min - 1. With Min 1 it shows 0, the largest value that is
                // too small.
                _errMsg = string.Format(_res.GetString("msgErrMin"), Min - 1);
            }
            else if ( _intValue > Max)
            {
                // The message is given Max + 1. With Max 99 it shows 100, the smallest value that
                // is too large.
                _errMsg = string.Format(_res.GetString("msgErrMax"), Max + 1);
            }
            if ( _errMsg == string.Empty)
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, _errMsg);
            }
        }

        /// <summary>
        /// LanguageResources for the user interface
        /// </summary>
        private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.MinMaxIntValidationRuleRes",
                                                           typeof(App).Assembly);
    }
}

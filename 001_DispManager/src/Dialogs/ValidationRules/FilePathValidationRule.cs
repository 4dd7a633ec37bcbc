/*
 * WPF validation rule that accepts a value only when its text names an existing directory, with
 * error messages taken from a localized resource set.
 */
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Controls;

namespace DispManager.Dialogs.ValidationRules
{
    public class FilePathValidationRule : ValidationRule
    {
        private static ResourceManager _res = new ResourceManager(
            "DispManager.Resources.LanguageResources.Local.FilePathValidationRuleRes", typeof(DispManager.App).Assembly);
        
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null or empty text fails first with the empty-path message. Any other value is
            // checked with Directory.Exists, so a path to a file rather than a folder fails too.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            { 
                return new ValidationResult(false, _res.GetString("msgErrEmptyPath")); 
            }

            string path = value.ToString();

            if (!Directory.Exists(path))
            {
                return new ValidationResult(false, _res.GetString("msgErrPathNotExistent"));
            }

            return ValidationResult.ValidResult;
        }
    }
}

using System;
using System.Text;
using System.Resources;
using System.Windows.Controls;
using System.Globalization;
using System.Net;


namespace DispManager.Dialogs.ValidationRules {
  /// <summary>
  /// Implements an IP address validation rule for configuration of
  /// communication TCP client parameters (host IP address).
  /// </summary>
  public class IPv4AdrValidationRule : ValidationRule {

    public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
      string errorText = "";

      IPAddress ip;

      // Test input string
      if (!IPAddress.TryParse(value.ToString(), out ip)) {
        errorText = _res.GetString("msgErrInvalidIP");
      } else if (!ParseIpV4Adr(value.ToString())) {
        errorText = _res.GetString("msgErrInvalidIPV4");
      }

      if (errorText == string.Empty) {
        return ValidationResult.ValidResult;
      } else {
        return new ValidationResult(false, errorText);
      }
    }


    /// <summary>
    /// Returnes true, if a valid IP V4 address has been typed in.
    /// </summary>
    private static bool ParseIpV4Adr(string ipAdr) {
       // Requires exactly four dot-separated parts, so "1.2.3" and "1.2.3.4.5" fail.
       string[] bytes = ipAdr.Split('.');
      if (bytes.Length != 4) {
        return false;
      }

      try {
        for (int i = 0; i < bytes.Length; ++i) {
           // Convert to int => may throw FormatException or OverflowException.
           // Error: Conversion allows hyphens as leading or trailing characters!
          if (bytes[i].IndexOf('-') != -1) {
            return false;
          }
          // Only checks that each part is an integer; the 0 to 255 range is left to
          // IPAddress.TryParse above.
          Convert.ToInt32(bytes[i]);
        }
      } catch (Exception) {
        return false;
      }

      // No conversion exception occurred --> Ip syntax is valid
      return true;
    }



    //--------------------------------------------------------------------------------------
    // Member data

    private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.IPv4AdrValidationRuleRes", typeof(App).Assembly);
  }
}

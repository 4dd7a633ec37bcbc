/*
 * Chooses the wizard's forward-button label from two bound values, the next-enabled flag and the
 * last-page flag. It shows the finish text only when both flags are true and the next text
 * otherwise.
 */
using System;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Windows.Data;

namespace DispManager.WizardBase
{
    class NextButtonContentConverter : IMultiValueConverter
    {
        private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.WizardViewRes", System.Reflection.Assembly.GetAssembly(typeof(App)));

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            // Exactly two values are required; a value that is not a bool, such as an unset
            // binding, falls back to the next label.
            if (values.Length != 2)
            {
                throw new InvalidOperationException("values.Length != 2");
            }
            bool? nextEnabled = values[0] as bool?;
            bool? lastPage = values[1] as bool?;
            if (!nextEnabled.HasValue || !lastPage.HasValue)
            {
                return _res.GetString("_nextBtn.Content");
            }
            // For example, (true, true) gives finish, while (false, true) on the last page still
            // gives next.
            if (nextEnabled.Value && lastPage.Value)
            {
                return _res.GetString("_finishBtn.Content");
            }
            else
            {
                return _res.GetString("_nextBtn.Content");
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only; a label cannot be turned back into the two flags.
            throw new NotSupportedException();
        }
    }
}

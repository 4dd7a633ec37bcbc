/*
 * Turns several boolean bindings into a grid size: Auto when at least one is true, and zero pixels
 * otherwise, so the row or column collapses.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace DispManager.Dialogs.Data.ShiftPlanning
{
    public class MultiPauseConverter : System.Windows.Data.IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool[] valuesb = new bool[values.Length];
            bool anyTrue = false;

            for (int i = 0; i < valuesb.Length; i++)
            {
                // Each value must be a bool, or the cast throws. The loop stops at the first true,
                // so values after it are never cast.
                valuesb[i] = (bool)values[i];
                if (valuesb[i])
                {
                    anyTrue = true;
                    break;
                }
            }

            if (anyTrue)
            {
                return new GridLength(0.0, GridUnitType.Auto);
            }
            else
            {
                return new GridLength(0.0, GridUnitType.Pixel);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; reverse binding is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}

/*
 * Turns the name passed as the converter parameter, such as "Warning", into a WPF BitmapSource of
 * the matching System.Drawing.SystemIcons icon. The bound value is ignored, and conversion works
 * one way only.
 */
using System;
using System.Windows.Data;
using System.Drawing;
using System.Windows;
using System.Reflection;

namespace DispManager.ValueConverter
{
    [ValueConversion(typeof(string), typeof(System.Windows.Media.Imaging.BitmapSource))]
    class SystemIconConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String systemIconName = parameter.ToString();

            // Reflection looks up a public static property with exactly that name, so the
            // parameter must match a SystemIcons member.
            System.Drawing.Icon systemIcon = (System.Drawing.Icon)typeof(SystemIcons).GetProperty(systemIconName, BindingFlags.Static | BindingFlags.Public).GetValue(null, null);

            // Int32Rect.Empty takes the whole icon, and empty size options keep its native size.
            System.Windows.Media.Imaging.BitmapSource bmpSrc = 
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    systemIcon.Handle, 
                    Int32Rect.Empty, 
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            return bmpSrc;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

using System;
using System.Windows.Data;

namespace DispManager.ValueConverter
{
    /// <summary>
    /// Class Implements a logic And Converter for IsEnabled properties
    /// </summary>
    internal class BoolAndConverter : IMultiValueConverter
    {
        /// <summary>
        /// _inverted stores the valueof Invert
        /// </summary>
        private bool _inverted;

        /// <summary>
        /// Gets or sets a bool that indicates if the output should be inverted
        /// </summary>
        public bool Inverted
        {
            get { return _inverted; }
            set { _inverted = value; }
        }

        /// <summary>
        /// Overrides IMultiValueConverter Convert
        /// </summary>
        /// <param name="values">Nullable bool values</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Boolean</returns>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool _returnValue = true ;
            // Values that are not bools, such as null or UnsetValue, are skipped. With no bool
            // values at all, the result is true.
            foreach (object _value in values) 
            {
                bool? _tmpBoolValue = _value as bool?;
                if (_tmpBoolValue.HasValue == true)
                {
                    // Inverting happens per input before the AND, so the result is NOR rather than
                    // NAND. For inputs true and false it gives false.
                    if (this.Inverted == true)
                    {
                        _tmpBoolValue = (_tmpBoolValue != null) ? !_tmpBoolValue : default(bool?);
                    }
                    // One false input makes the result false, whatever follows.
                    _returnValue = _returnValue && _tmpBoolValue.Value;
                }
            }
            return _returnValue;
        }

        /// <summary>
        /// Overrides IMultiValueCOnverter ConvertBack
        /// </summary>
        /// <param name="value">Not used</param>
        /// <param name="targetTypes">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Type System.NotSupportedException</returns>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}

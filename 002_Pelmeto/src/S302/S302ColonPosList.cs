using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Pelmeto.S302
{
    /// <summary>
    /// Class defines the colon-positions of a string.
    /// Elements of the list are unsymetric positions of colons in a timestring in format hh:mm:ss.
    /// Default list does not contain any entry. Write one value per cell.
    /// </summary>
    /// <remarks>
    /// The values should be ascendingly sorted.
    /// </remarks>
    [TypeConverter(typeof(ColonPosListConverter))]
    public class ColonPosList
    {
        /// <summary>
        /// Order and duplicates are kept as given; nothing here sorts or checks the values.
        /// </summary>
        private List<int> _colons = new List<int>();

        /// <summary>
        /// Counts the values.
        /// </summary>
        public int Length
        {
            get
            {
                return _colons.Count;
            }
        }

        /// <summary>
        /// Value by index like an array.
        /// </summary>
        public int this[int index]
        {
            // Invalid indices throw IndexOutOfRangeException as an array would, not
            // ArgumentOutOfRangeException.
            get
            {
                if (index >= 0 && index < _colons.Count)
                {
                    return _colons[index];
                }
                else
                {
                    throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Adds a array items to the list.
        /// </summary>
        /// <param name="value"></param>
        public void Add(int value)
        {
            _colons.Add(value);
        }

        /// <summary>
        /// Clears the possition list.
        /// </summary>
        public void Clear()
        {
            _colons.Clear();
        }
    }

    /// <summary>
    /// Converts a comma separated string to a ColonPosList.
    /// </summary>
    public class ColonPosListConverter : TypeConverter
    {
        /// <summary>
        /// We want to convert a string.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Check value's data type
            if (value is string)
            {
                // Read values from string
                string[] values = value.ToString().Split(',');
                // Write each value to list
                ColonPosList posList = new ColonPosList();
                for (int i = 0; i < values.Length; i++)
                {
                    // Get next number from string
                    int readTemp = int.Parse(values[i]);

                    // Append value
                    posList.Add(readTemp);
                }
                return posList;
            }
            // Other source types go to the base converter, which throws for types it cannot
            // convert.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Strings can be converted.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Check data type
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }
    }
}

using System;
using System.Collections.Generic;

namespace DispManager.Components.Helper
{
    /// <summary>
    /// Compare the serial port names in string format. Usefull in concerto with 
    /// ObservableCollection l_ColComPort.ColSerialPortName.Sort(new ComPortComparer());
    /// </summary>
    class ComPortComparer : IComparer<String>
    {
        /// <summary>
        /// Orders port names so that a trailing number compares by value: COM2 sorts before COM10,
        /// which plain string order would reverse.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (x == null) { throw new ArgumentNullException("x"); }
            if (y == null) { throw new ArgumentNullException("y"); }
            // Two empty strings are equal; one empty string sorts before any other because the
            // loop is skipped and the length check returns -1.
            if (x.Length == 0 && y.Length == 0) { return 0; }

            int nb1 = NumberDigits(x);
            int nb2 = NumberDigits(y);
           
            // go until there is a difference
            int i = 0;
            for (; i < x.Length; i++)
            {
                // A longer string whose prefix equals the shorter string sorts after it.
                if (i >= y.Length) { return 1; }
                char c1 = x[i];
                char c2 = y[i];

                int c1Nb;
                int c2Nb;
                int res = c1.CompareTo(c2);
                if (res != 0) // Les deux caractères ne sont pas égaux
                {
                    // Check if both character are numbers
                    if (Int32.TryParse(new String(c1, 1), out c1Nb) && Int32.TryParse(new String(c2, 1), out c2Nb))
                    {
                        // Check if both character are the last number characters of the string
                        if ((i + nb1 == x.Length) && (i + nb2 == y.Length))
                        {
                            Int32.TryParse(x.Substring(i, nb1), out c1Nb);
                            Int32.TryParse(y.Substring(i, nb2), out c2Nb);

                            // Returns the difference in value. Example: COM2 against COM10 gives 2
                            // - 10 = -8.
                            return (c1Nb - c2Nb);
                        }
                        else { return res; }
                    }
                    else { return res; }
                }
            }

            if (i < y.Length) { return -1; }
            return 0;
        }

        /// <summary>
        /// Get the number of characters linked to a number (ex: COM1 : 1; COM23 : 2)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int NumberDigits(String value)
        {
            if (value == null) { throw new ArgumentOutOfRangeException("value"); }
            int nb = 0;
            // Counts digits from the end backwards and stops at the first non-digit. Example:
            // COM23 gives 2, COM gives 0.
            for (int i = value.Length - 1; i >= 0; i--)
            {
                int res;
                if (!Int32.TryParse(value.Substring(i, 1), out res)) { break; }
                nb++;
            }
            return nb;
        }
    }
}

/*
 * Serializable data holders for display settings: LED matrix size, mode and color for one kind of
 * display; digit count, color and colon positions for multi-digit displays; and view options such
 * as text mode, page delay, brightness and zoom.
 */
using Pelmeto.SXDisplay;
using System;
using System.Collections.Generic;

namespace DispManager.Components.Storage
{
    #region SXDispInfo
    [Serializable()]
    public class SXDispInfo
    {
        public int LedX { get; set; }
        public int LedY { get; set; }
        public SXDispMode DisplayMode { get; set; }
        public DisplayColorMode ColorMode { get; set; }

        public SXDispInfo()
        {
        }
    }
    #endregion

    #region SDispInfo
    /// <summary>
    /// DataClass for displays with multiple digits.
    /// </summary>
    [Serializable()]
    public class SDispInfo
    {
        public int DigitNo { get; set; }        
        public DisplayColorMode ColorMode { get; set; }

        #region public methods
        /// <summary>
        /// Adds the specified colon positions
        /// </summary>
        /// <param name="colons">The positions of the colons</param>
        public void AddColon(int[] colons)
        {
            // Appends the given positions in order and keeps duplicates; a null array makes
            // AddRange throw ArgumentNullException.
            _colons.AddRange(colons);
        }

        public int[] GetColon()
        {
            // Returns a new array, so changes made to it do not alter the stored positions.
            return _colons.ToArray();
        }
        #endregion
        #region private members
        /// <summary>
        /// Starts empty for a new instance, so GetColon returns an empty array until AddColon is
        /// called.
        /// </summary>
        private List<int> _colons = new List<int>();
        #endregion
    }
    #endregion

    #region StandViewInfo
    [Serializable()]
    public class ViewInfo
    {
        #region public properties
        public TextMode TextMode { get; set; }
        public int PageDelay { get; set; }
        public int Brightness { get; set; }
        public double ZoomFactor { get; set; }
        public bool Zoomable { get; set; }
        #endregion
    }
    #endregion
}

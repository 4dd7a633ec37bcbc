using System;
using System.Windows;

namespace DispManager.Components.DispCreation
{
    /// <summary>
    /// Konverter AnzeigezeilenZeichen/Buchstaben zu ZeilenPixel und TextPixel.
    /// </summary>
    public class SX502SizeConverter
    {
        /// <summary>
        /// Block-Pixelhöhe.
        /// </summary>
        public const int LINE_PIXEL = 8;
        /// <summary>
        /// Block-Pixelbreite.
        /// </summary>
        public const int CHAR_PIXEL = 6;
        /// <summary>
        /// Blockanzahl zum Ausdrucken einer Anzeigenzeilenbreite.
        /// </summary>
        public const int DISP_PRINT_PIXEL = 40;

        #region Public Interface

        /// <summary>
        /// Anzahl der Pixel für Buchstaben.
        /// </summary>
        /// <param name="charCount">Anzahl der Buchstaben.</param>
        /// <returns>Pixelanzahl für die Breite.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Bei charCount &lt; 0.</exception>
        public static int LineCharsToLedPixel(int charCount)
        {
            // Zero chars is allowed and gives 0 pixels.
            if(charCount<0)
                throw new ArgumentOutOfRangeException("charCount<0");
            int pixel = CHAR_PIXEL * charCount;
            // Rounds up to a whole multiple of 40; e.g. 7 chars give 42 pixels and become 80,
            // while 20 chars give exactly 120 and stay.
            pixel = pixel%DISP_PRINT_PIXEL != 0 ? (pixel/DISP_PRINT_PIXEL+1)*DISP_PRINT_PIXEL : pixel;
            return pixel;
        }

        /// <summary>
        /// Anzahl der Pixel für Linien.
        /// </summary>
        /// <param name="lineCount">Anzahl der Linien.</param>
        /// <returns>Pixelanzahl für die Höhe.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Bei lineCount &lt; 0.</exception>
        public static int LinesToLedPixel(int lineCount)
        {
            if(lineCount < 0)
                throw new ArgumentOutOfRangeException("lineCount<0");
            // Eight pixels per line, e.g. 2 lines give 16; no upper bound or overflow check.
            return LINE_PIXEL*lineCount;
        }

        #endregion
    }
}

/*
 * Holds a brightness configuration exactly as passed, with no range checks, and converts a
 * percentage to the 0 to 255 scale.
 */
using System;

namespace DispManager.XC4.Data
{
    public class BrightnessParam
    {

        public bool AutoBrightness { get; private set; }

        public int DefBrightness { get; private set; }

        public int MaxBrightness { get; private set; }

        public int MinBrightness { get; private set; }

        public BrightnessParam(bool autoBrightness, 
                               int  defBrightness,
                               int  maxBrightness,
                               int  minBrightness)
        {
            AutoBrightness = autoBrightness;
            DefBrightness  = defBrightness;
            MaxBrightness  = maxBrightness;
            MinBrightness  = minBrightness;
        }

        /// <summary>
        /// Converts brightness percent value [0-100] to brightness total range [0-255]
        /// </summary>
        /// <param name="percent">brightness percent [0-100]</param>
        /// <returns>brightness total range [0-255]</returns>
        public static int PercentToBrightness(int percent)
        {
            if(percent < 0 || percent > 100)
                throw new ArgumentOutOfRangeException("percent");

            // The cast truncates toward zero: 50 percent gives 127.5 and so 127, 100 gives 255 and
            // 0 gives 0; values outside 0 to 100 are rejected above.
            double result = (percent / 100.0) * 255;
            return (int)result;         // cast to int
        }
    }
}

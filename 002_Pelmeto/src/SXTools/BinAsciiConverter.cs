/*
 * Converts bytes to hexadecimal text stored as ASCII bytes, and back again. ToAscii writes two
 * characters per byte, high nibble first, using digits and uppercase A to F. ToBinary reads pairs
 * of characters and rebuilds one byte from each pair. The overloads without offset and length
 * convert the whole buffer.
 */
using System;


namespace Pelmeto.SXTools
{
    public static class BinAsciiConverter
    {
        public static byte[] ToAscii(byte[] binBuffer, int offset, int length)
        {
            if (binBuffer == null)
            {
                throw new ArgumentNullException("binBuffer");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset <0");
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length <0");
            }

            // The check subtracts instead of adding offset + length, which could overflow. An
            // offset past the end gives a negative remainder, so it fails here too.
            if (binBuffer.Length - offset < length)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            // Try to convert
            byte[] asciiBuffer = new byte[2 * length];
            byte high, low;
            int iOut = 0;
            // Example: byte 0x3C becomes the characters '3' (0x33) and 'C' (0x43). The output is
            // therefore exactly twice the input length.
            for (int i = offset; i < offset + length; i++)
            {
                high = AsciiNibble(HighNibble(binBuffer[i]));
                low = AsciiNibble(LowNibble(binBuffer[i]));

                asciiBuffer[iOut++] = high;
                asciiBuffer[iOut++] = low;

            }
            return asciiBuffer;
        }

        public static byte[] ToAscii(byte[] binBuffer)
        {
            return ToAscii(binBuffer, 0, binBuffer.Length);
        }

        public static byte[] ToBinary(byte[] asciiBuffer, int offset, int length)
        {
            if(asciiBuffer == null)
            {
                throw new ArgumentNullException("asciiBuffer");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset <0");
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length <0");
            }

            if (asciiBuffer.Length - offset < length)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            // Each output byte needs exactly two characters, so an odd count is rejected.
            if (length % 2 != 0)
            {
                throw new ArgumentException("length %2");
            }

            // Convert to nibble vector
            byte[] binBuffer = new byte[length / 2];
            byte nibHigh, nibLow, nibTemp1, nibTemp2;
            int iReadPos = offset;
            int iWritePos = 0;
            while(iReadPos < offset + length)
            {           
                nibHigh = asciiBuffer[iReadPos++];
                nibLow = asciiBuffer[iReadPos++];

                nibTemp1 = BinNibble(nibHigh);
                // Each temporary fills its unused half with ones, so the final AND merges both
                // nibbles. For "3C", 0x3F & 0xFC = 0x3C.
                nibTemp1 = (byte)((nibTemp1 << 4) | 0x0f);

                nibTemp2 = BinNibble(nibLow);
                nibTemp2 = (byte)(nibTemp2 | 0xf0);

               binBuffer[iWritePos++] = (byte)(nibTemp1 & nibTemp2);
            }
            
            return binBuffer;
        }

        public static byte[] ToBinary(byte[] asciiBuffer)
        {
            return ToBinary(asciiBuffer, 0, asciiBuffer.Length);
        }

        private static byte HighNibble(byte val)
        {
            // The mask keeps only the upper four bits after the shift. For 0x3C this gives 0x03.
            byte ret = (byte)((val >> 4) & 0x0f);
            return ret;
        }

        private static byte LowNibble(byte val)
        {
            byte ret = (byte)(val & 0x0f);
            return ret;
        }

        private static byte AsciiNibble(byte nibble)
        {
            nibble = (byte)(nibble & 0x0f);
            // Values 0 to 9 map to '0' to '9', and values 10 to 15 map to 'A' to 'F'. For example,
            // 11 becomes 'B'.
            byte ret = (nibble < 0x0a) ? (byte)(nibble + 0x30) : (byte)(nibble - 0x0a + (byte)'A');
            return ret;
        }

        private static byte BinNibble(byte nibble)
        {
            // A byte that is not a hexadecimal digit in either case leaves this at 0, so such
            // input converts without an error.
            byte ret = 0;

            // map 0..9
            ret = (nibble >= 0x30 && nibble <= 0x39) ? (byte)(nibble - 0x30) : ret;

            // map A..F
            ret = (nibble >= 0x41 && nibble <= 0x46) ? (byte)(nibble - 0x41 + 0x0a) : ret;

            // map a..f
            ret = (nibble >= 0x61 && nibble <= 0x66) ? (byte)(nibble - 0x61 + 0x0a) : ret;

            return ret;
        }
    }
}

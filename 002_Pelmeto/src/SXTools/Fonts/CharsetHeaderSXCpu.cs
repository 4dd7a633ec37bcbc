/*
 * Laid out sequentially with 1-byte packing, so the fields fill exactly 7 bytes in declared order:
 * a 2-byte count followed by five single bytes.
 */
using System.Runtime.InteropServices;

namespace Pelmeto.SXTools.Fonts
{
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct CharsetHeaderSXCpu
    {
        internal ushort charCount;
        internal byte xPixel;
        internal byte yPixel;
        internal byte startMapping;
        internal byte endMapping;
        internal byte monoSpaced;
    };
}

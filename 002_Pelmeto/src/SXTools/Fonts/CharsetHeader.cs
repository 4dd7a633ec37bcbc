/*
 * Serializable font header whose int fields hold the character count, pixel size, borders and
 * mapping range, plus a uint spacing value.
 */
using System;

namespace Pelmeto.SXTools.Fonts
{
    [Serializable]
    public struct CharsetHeader
    {
        public int charCount;
        public int xPixel;
        public int yPixel;
        public int lBorder;
        public int rBorder;
        public int startMapping;
        public int endMapping;
        public uint fontSpacing;
    };
}

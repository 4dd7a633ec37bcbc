/*
 * Converts character sets between SXCharacterSet and the compact SXCpu byte layout, both ways.
 * ToSXCpuFormat turns the set's CharsetHeader into an SXCpu header, writes each character's pixel
 * columns (one byte per column at half height, two at full), appends blank space columns when the
 * set is proportional, and ends with one width byte per character. ToPCFormat parses and validates
 * such a header, recreates the wrapped set from it, reads each character while skipping its space
 * columns, and calls CalcCharacterWidth instead of reading the width bytes. The static members
 * size and parse SXCpu headers without an instance.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Pelmeto.SXTools.Fonts
{
    /// <summary>
    /// SXCpu format is used in SX501/SX502/SX504 Displays
    /// </summary>
    public class SXCpuCharacterSetConverter
    {
        #region fields

        /// <summary>
        /// Read by ToSXCpuFormat and rebuilt by ToPCFormat; set once in the constructor and never
        /// null.
        /// </summary>
        private SXCharacterSet _sxCharacterSet;

        #endregion

        #region ctors

        public SXCpuCharacterSetConverter(SXCharacterSet characterSet)
        {
            if (characterSet == null)
            {
                throw new ArgumentNullException("characterSet");
            }
            
            _sxCharacterSet = characterSet;
        }
        #endregion

        #region methods
        /// <summary>
        /// Converts The <see cref="SXCharacterSet"> character set </see>
        /// to SXCpu format
        /// </summary>
        /// <returns></returns>
        public byte[] ToSXCpuFormat()
        {
            CharsetHeader sxHeader = _sxCharacterSet.Header;

            // SX font occupy a square with a width the full heigth: 8 or 16 rows, as SerializeCharMatrix writes them
            int height = _sxCharacterSet.Height == FontHeight.Half ? 8 : 16;

            // convert bit array to bytes
            int charBytesPerColumn = height / 8;

            // Create actual space char pixel columns
            int columns = 0;
            // Only proportional sets get blank columns after each glyph, PropSpaceWidth of them; a
            // mono set keeps columns at 0, so actualSpace is empty and adds nothing.
            if (_sxCharacterSet.Spacing == FontSpacing.Proprotional)
            {
                columns = _sxCharacterSet.PropSpaceWidth;
            }
            // Zero-filled block written after every glyph: columns times 1 or 2 bytes per column.
            byte[] actualSpace = new byte[columns * charBytesPerColumn];

            // Initialize CharsetHeader
            CharsetHeaderSXCpu cpuHeader = ToCpuHeader(sxHeader, columns);

            // SXCpu Font-Size = CpuCharBytesPerCol * (xPixel +SpaceCols) *CharCount + SIZEOF(CharsetHeader) + CharCount
            int fontBytesWidthoutHeaderAndWidthBytes = charBytesPerColumn * (sxHeader.xPixel + columns) * _sxCharacterSet.CharacterCount;
            // Total is header, glyph data, then one width byte per character. Example: full height
            // (2 bytes per column), xPixel 8, PropSpaceWidth 2, 96 characters give 2 * (8 + 2) *
            // 96 = 1920 glyph bytes, plus 96 width bytes, plus the header size.
            int widthBytes = _sxCharacterSet.CharacterCount;
            int headerSize = Marshal.SizeOf(cpuHeader);
            int cpuFontSize = headerSize + fontBytesWidthoutHeaderAndWidthBytes + widthBytes;

            // Serialize to SXCpu-Font memory stream
            byte[] charSetBuffer = new byte[cpuFontSize];
            // Capacity is set to exactly cpuFontSize so the length check below exposes any gap
            // between the size formula and the bytes written.
            using (MemoryStream charSetStream = new MemoryStream(cpuFontSize))
            {
                // Serialize sxHeader
                CharsetHeaderSXCpuFormatter formatter = new CharsetHeaderSXCpuFormatter();
                // The header goes first; its xPixel already includes the space columns, giving a
                // reader the full column count of each character.
                formatter.Serialize(charSetStream, cpuHeader);

                // Load characters in charset, add space chars
                for (int charIndex = _sxCharacterSet.StartMapping; charIndex <= _sxCharacterSet.EndMapping; charIndex++)
                {
                    // Covers codes StartMapping to EndMapping inclusive, which must equal
                    // CharacterCount for the size check to pass; each glyph is followed directly
                    // by its space columns.
                    SerializeCharMatrix(charSetStream, _sxCharacterSet.GetCharacterReference(charIndex));
                    charSetStream.Write(actualSpace, 0, actualSpace.Length);
                }

                // Serialize charwidth
                for (int charIndex = _sxCharacterSet.StartMapping; charIndex <= _sxCharacterSet.EndMapping; charIndex++)
                {
                    SerializeCharWidth(charSetStream, _sxCharacterSet.GetCharacterWidth(charIndex));
                }

                // check stream size
                if (charSetStream.Length != charSetStream.Capacity)
                {
                    // Length differs from the preset capacity when fewer bytes than cpuFontSize
                    // were written, or when writing past it made the stream grow.
                    throw new System.IO.IOException("charSetStream error");
                }

                // Rewinds before copying into charSetBuffer; a short read throws instead of
                // returning a partly filled array.
                charSetStream.Seek(0, SeekOrigin.Begin);
                if (charSetStream.Read(charSetBuffer, 0, charSetBuffer.Length) != charSetBuffer.Length)
                {
                    throw new System.IO.IOException("charSetBuffer error");
                }
            }

            return charSetBuffer;
        }

        /// <summary>
        /// The range checks keep each Convert below from overflowing the narrower SXCpu fields:
        /// charCount up to 256 fits UInt16, the others must fit a byte. xPixel is converted after
        /// adding propSpaceColumns, so xPixel 250 with 6 space columns still throws
        /// OverflowException.
        /// </summary>
        private CharsetHeaderSXCpu ToCpuHeader(CharsetHeader header, int propSpaceColumns)
        {
            if (header.charCount < 0 || header.charCount > 256)
            {
                throw new ArgumentOutOfRangeException("header.charCount");
            }

            if (header.startMapping < 0 || header.startMapping > 255)
            {
                throw new ArgumentOutOfRangeException("header.startMapping");
            }

            if (header.endMapping < 0 || header.endMapping > 255)
            {
                throw new ArgumentOutOfRangeException("header.endMapping");
            }

            if (header.xPixel < 0 || header.xPixel > 255)
            {
                throw new ArgumentOutOfRangeException("header.xPixel");
            }

            if (header.yPixel < 0 || header.yPixel > 255)
            {
                throw new ArgumentOutOfRangeException("header.yPixel");
            }

            CharsetHeaderSXCpu cpuHeader;

            cpuHeader.charCount = Convert.ToUInt16(header.charCount);
            cpuHeader.startMapping = Convert.ToByte(header.startMapping);
            cpuHeader.endMapping = Convert.ToByte(header.endMapping);
            // The stored width includes the space columns; on reading, ToHeader subtracts 1 or 2
            // depending on yPixel.
            cpuHeader.xPixel = Convert.ToByte(header.xPixel + propSpaceColumns);
            cpuHeader.yPixel = Convert.ToByte(header.yPixel);
            // Any fontSpacing other than Mono is stored as 0.
            cpuHeader.monoSpaced = header.fontSpacing == (uint)FontSpacing.Mono ? (byte)1 : (byte)0;

            return cpuHeader;
        }


        /// <summary>
        /// Writes xPixel columns, each packed into a BitArray with row r at bit r; rows from yPixel
        /// up to the column height stay clear. Half height writes one byte per column; full height
        /// writes byte 1 before byte 0, which DeserializeCharMatrix reverses. The matrix is indexed
        /// [row][col], so it needs at least yPixel rows of xPixel entries.
        /// </summary>
        private void SerializeCharMatrix(Stream stream, Boolean[][] characterMatrix)
        {
            if (characterMatrix == null)
            {
                throw new ArgumentOutOfRangeException("characterMatrix");
            }

            int dotsPerColumn = 0;

            if (_sxCharacterSet.Height == FontHeight.Half)
            {
                dotsPerColumn = 8;
            }
            else if (_sxCharacterSet.Height == FontHeight.Full)
            {
                dotsPerColumn = 16;
            }
            else
            {
                throw new ArgumentOutOfRangeException("_sxCharacterSet.Hight");
            }

            BitArray column = new BitArray(dotsPerColumn);

            for (int col = 0; col < _sxCharacterSet.Header.xPixel; col++)
            {
                // The BitArray is reused, so it is cleared for each column or bits of the previous
                // column would carry over.
                column.Clear();

                for (int row = 0; row < _sxCharacterSet.Header.yPixel; row++)
                {
                    if (characterMatrix[row][col] == true)
                    {
                        column[row] = true;
                    }
                }

                if (_sxCharacterSet.Height == FontHeight.Half)
                {
                    stream.WriteByte(column.GetByte(0));
                }
                else if (_sxCharacterSet.Height == FontHeight.Full)
                {
                    stream.WriteByte(column.GetByte(1));
                    stream.WriteByte(column.GetByte(0));
                }
            }
        }

        /// <summary>
        /// Proportional sets store the glyph width plus PropSpaceWidth, and an empty glyph (width
        /// 0) first gets PropBlankWidth. Example: PropBlankWidth 3, PropSpaceWidth 1 turn width 0
        /// into 4 and width 5 into 6. Mono sets store the width unchanged. A charWidth outside
        /// 0..255 makes Convert.ToByte throw OverflowException.
        /// </summary>
        private void SerializeCharWidth(Stream stream, int charWidth)
        {
            byte width = Convert.ToByte(charWidth);

            if (_sxCharacterSet.Spacing == FontSpacing.Proprotional)
            {
                if (width == 0)
                {
                    width += (byte)_sxCharacterSet.PropBlankWidth;
                }
                width += (byte)_sxCharacterSet.PropSpaceWidth;
            }

            stream.WriteByte(width);
        }

        #endregion

        #region static methods

        /// <summary>
        /// Header length in an SXCpu buffer, from the marshalled struct layout; ToPCFormat skips
        /// this many bytes before the glyph data.
        /// </summary>
        public static int SXCpuHeaderBytes
        { get { return Marshal.SizeOf(typeof(CharsetHeaderSXCpu)); } }

        /// <summary>
        /// Calculate expected size in bytes for requested <code>CharsetHeaderSXCpu</code>
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public static int CalcCharSetBytes(CharsetHeaderSXCpu header)
        {
            // SX font occupy a square with a width the full heigth
            int height = header.yPixel <= 8 ? 8 : 16;

            // convert bit array to bytes
            int charBytesPerColumn = height / 8;

            // SXCpu Font-Size = CpuCharBytesPerCol * (xPixel +SpaceCols) *CharCount + SIZEOF(CharsetHeader) + CharCount
            int fontBytesWidthoutHeaderAndWidthBytes = charBytesPerColumn * header.xPixel * header.charCount;
            // header.xPixel here already includes space columns, so the result matches
            // ToSXCpuFormat's size. yPixel up to 8 means one byte per column, larger means two.
            // Example: yPixel 16, xPixel 10, charCount 96 give 2 * 10 * 96 + 96 = 2016 bytes plus
            // the header.
            int widthBytes = header.charCount;
            int headerSize = Marshal.SizeOf(typeof(CharsetHeaderSXCpu));
            int cpuFontSize = headerSize + fontBytesWidthoutHeaderAndWidthBytes + widthBytes;

            return cpuFontSize;
        }

        /// <summary>
        /// Converts a byte array to an <code>CharsetHeaderSXCpu</code>
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static CharsetHeaderSXCpu ToSXCpuHeader(Byte[] buffer, Int32 offset, Int32 length)
        {
            // Validates the slice bounds that MemoryStream requires and, below, demands at least
            // SXCpuHeaderBytes so the formatter can read a full header.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset <0");
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length <0");
            }

            if (buffer.Length - offset < length)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            if (length < SXCpuHeaderBytes)
            {
                throw new ArgumentOutOfRangeException("length", "minimum length: " + SXCpuHeaderBytes);
            }

            CharsetHeaderSXCpu header;

            using (MemoryStream sxFontStream = new MemoryStream(buffer, offset, length))
            {
                CharsetHeaderSXCpuFormatter formatter = new CharsetHeaderSXCpuFormatter();

                header = (CharsetHeaderSXCpu)formatter.Deserialize(sxFontStream);
            }

            // Bytes that parse but fail ValidateSXCpuHeader throw ArgumentException.
            if (!ValidateSXCpuHeader(header))
            {
                throw new ArgumentException("buffer", "Invalid bytes");
            }

            return header;
        }

        /// <summary>
        /// Converts a byte array to an <code>CharsetHeaderSXCpu</code>
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static CharsetHeaderSXCpu ToSXCpuHeader(Byte[] buffer)
        {
            return ToSXCpuHeader(buffer, 0, buffer.Length);
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Converts the SXCpu formatted <paramref name="buffer"/> to the <see cref="SXCharacterSet"> character set</see>
        /// </summary>
        /// <param name="buffer">the buffer to be converted</param>
        /// <param name="offset">offset within the buffer to start converting</param>
        /// <param name="length">length in bytes to be converted</param>
        public void ToPCFormat(Byte[] buffer, Int32 offset, Int32 length)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset <0");
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length <0");
            }

            if (buffer.Length - offset < length)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            CharsetHeaderSXCpu sxcpuHeader = ToSXCpuHeader(buffer, offset, length);

            // The set is recreated from the converted header before any glyph is read, since the
            // loops below take their range and column counts from it.
            _sxCharacterSet.Create(ToHeader(sxcpuHeader));

            // Bytes per column follow the set's Height, but the skipped space columns follow
            // yPixel: a proportional font is taken to carry 1 space column at yPixel up to 8 and 2
            // above, whatever PropSpaceWidth it was written with. Example: full-height
            // proportional skips 2 * 2 = 4 bytes after each glyph.
            int dotBytesPerColumn = _sxCharacterSet.Height == FontHeight.Half ? 1 : 2;
            int columns = 0;

            if (sxcpuHeader.monoSpaced != 1)
            {
                columns = sxcpuHeader.yPixel <= 8 ? 1 : 2;
            }

            // Reading starts after the header and is bounded by offset + length; the trailing
            // width bytes are never read, CalcCharacterWidth is called once all glyphs are loaded.
            using (MemoryStream sxFontStream = new MemoryStream(buffer, SXCpuHeaderBytes + offset, length - SXCpuHeaderBytes))
            {
                for (int charIndex = _sxCharacterSet.StartMapping; charIndex <= _sxCharacterSet.EndMapping; charIndex++)
                {
                    DeserializeCharMatrix(sxFontStream, _sxCharacterSet.GetCharacterReference(charIndex));
                    // skip space cols
                    sxFontStream.Position += columns * dotBytesPerColumn;
                }
            }
            _sxCharacterSet.CalcCharacterWidth();
        }

        /// <summary>
        /// Converts the SXCpu formatted <paramref name="buffer"/> to the <see cref="SXCharacterSet"> character set</see> 
        /// </summary>
        /// <param name="buffer"></param>
        public void ToPCFormat(Byte[] buffer)
        {
            ToPCFormat(buffer, 0, buffer.Length);
        }
        #endregion public methods

        #region private methods

        /// <summary>
        /// Mirror of SerializeCharMatrix: reads xPixel columns, one byte at half height or two at
        /// full height with the first going to index 1, then copies bits 0 to yPixel-1 into the
        /// matrix rows. A stream that ends mid-character throws IOException.
        /// </summary>
        private void DeserializeCharMatrix(Stream stream, Boolean[][] characterMatrix)
        {
            if (characterMatrix == null)
            {
                throw new ArgumentOutOfRangeException("characterMatrix");
            }

            int dotBytesPerColumn = _sxCharacterSet.Height == FontHeight.Half ? 1 : 2;
            BitArray column = new BitArray(dotBytesPerColumn * 8);

            for (int col = 0; col < _sxCharacterSet.Header.xPixel; col++)
            {
                if (_sxCharacterSet.Height == FontHeight.Half)
                {
                    if (stream.Read(column.ByteArray, 0, column.ByteArray.Length) != column.ByteArray.Length)
                    {
                        throw new IOException();
                    }
                }
                else if (_sxCharacterSet.Height == FontHeight.Full)
                {
                    int ret;
                    if ((ret = stream.ReadByte()) == -1)
                    {
                        throw new IOException();
                    }

                    column.ByteArray[1] = (byte)ret;

                    if ((ret = stream.ReadByte()) == -1)
                    {
                        throw new IOException();
                    }

                    column.ByteArray[0] = (byte)ret;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("_sxCharacterSet.Hight");
                }

                for (int row = 0; row < _sxCharacterSet.Header.yPixel; row++)
                {
                    characterMatrix[row][col] = column[row];
                }
            }
        }

        /// <summary>
        /// Treats any monoSpaced other than 1 as proportional and removes the assumed space columns
        /// from xPixel. Example: xPixel 10, yPixel 16, monoSpaced 0 give columns 2 and xPixel 8;
        /// with monoSpaced 1 xPixel stays 10.
        /// </summary>
        private CharsetHeader ToHeader(CharsetHeaderSXCpu sxcpuHeader)
        {
            CharsetHeader header = new CharsetHeader();

            header.charCount = sxcpuHeader.charCount;
            header.startMapping = sxcpuHeader.startMapping;
            header.endMapping = sxcpuHeader.endMapping;

            int columns = 0;
            if (sxcpuHeader.monoSpaced != 1)
            {
                columns = sxcpuHeader.yPixel <= 8 ? 1 : 2;
                header.fontSpacing = (uint)FontSpacing.Proprotional;
            }
            else
            {
                header.fontSpacing = (uint)FontSpacing.Mono;
            }

            header.xPixel = sxcpuHeader.xPixel - columns;
            header.yPixel = sxcpuHeader.yPixel;

            // Border fields are left to SetAcalaLikeBorder, which gets the header by reference
            // after xPixel and yPixel are final.
            SXCharacterSet.SetAcalaLikeBorder(ref header);

            return header;
        }

        #endregion private methods

        #region static methods

        /// <summary>
        /// Passes a header only if charCount is at most 256, startMapping does not exceed
        /// endMapping, charCount equals the inclusive mapping span (start 32, end 127 require 96),
        /// monoSpaced is 0 or 1, xPixel is at most 22 and yPixel at most 16. Zero xPixel or yPixel
        /// still passes.
        /// </summary>
        private static Boolean ValidateSXCpuHeader(CharsetHeaderSXCpu sxcpuHeader)
        {
            if (sxcpuHeader.charCount < 0 || sxcpuHeader.charCount > 256)
            {
                return false;
            }

            if (sxcpuHeader.startMapping > sxcpuHeader.endMapping)
            {
                return false;
            }

            if (sxcpuHeader.charCount != (sxcpuHeader.endMapping - sxcpuHeader.startMapping + 1))
            {
                return false;
            }

            if (sxcpuHeader.monoSpaced != 0 && sxcpuHeader.monoSpaced != 1)
            {
                return false;
            }

            if (sxcpuHeader.xPixel < 0 || sxcpuHeader.xPixel >  16 + 6)
            {
                return false;
            }

            if (sxcpuHeader.yPixel < 0 || sxcpuHeader.yPixel > 16)
            {
                return false;
            }

            return true;
        }
        #endregion private static methods
    }
}

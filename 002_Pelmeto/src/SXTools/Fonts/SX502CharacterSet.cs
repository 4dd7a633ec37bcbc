using System;
using System.Collections.Generic;

namespace Pelmeto.SXTools.Fonts
{
    /// <summary>
    /// Character set for the SX502 that stores each glyph as column bytes, split into an upper part
    /// for rows 0 to 7 and a lower part for rows 8 to 15.
    /// </summary>
    public class SX502CharacterSet: SXCharacterSet
    {
        FontWidth _width;
        List<Byte[]> _characterUpperPart = new List<Byte[]>();
        List<Byte[]> _characterLowerPart = new List<Byte[]>();

        /// <summary>
        /// Constructor with font width specification.
        /// </summary>
        /// <param name="fontWidth">Specifies normal or extended font width</param>
        public SX502CharacterSet(FontWidth fontWidth)
        {
            _width = fontWidth;
        }

        /// <summary>
        /// Width of font
        /// </summary>
        public FontWidth Width
        {
            get { return _width; }
        }

        /// <summary>
        /// Loads the font matrix from a font file with *.hex extension.
        /// The file path may optionally contain an extension (*.hex extension).
        /// </summary>
        /// <param name="filePath">File path with or without *.hex extension</param>
        public override void Load(string filePath)
        {
           // Both parts are cleared first so that loading a second file replaces the glyphs
           // instead of appending to them.
           _characterUpperPart.Clear();
           _characterLowerPart.Clear();

            // Load common matrix type.
            base.Load(filePath);

            // The doubling is applied after base.Load so it acts on the widths read from the file,
            // and before ConvertCharacterWidthMap adds the spacing. A width of 5 becomes 10, and
            // the spacing is then added once.
            if(Width == FontWidth.Extended)
            {// Modify cut-off columns because of scaling type.
             // Scaling types with GAt$2 iterates over two columns, the entire character is doubled in its size.
             // Therefore, the changes for character spacings is twofold.
                _propBlankHalfHight = 2*_propBlankHalfHight;
                _propBlankFullHight = 2*_propBlankFullHight;
                for (int i = 0; i < Header.charCount; i++)
                {
                    // The byte cast wraps above 255, so a stored width of 130 would become 4.
                    _characterWidthMap[i] = (byte)(2 * _characterWidthMap[i]);
                }
            }

            // Generate 8 bit words from columns.
            for (int idx = 0; idx < _characterList.Count; idx++)
            {// Transfrom common character matrix type to SX502 format of character.
                // Each call appends to the part lists, so list index i matches the load order of
                // _characterList.
                ToUpperLowerPart(_characterList[idx]);
            }

            // Update the character width to comprise spacings.
            ConvertCharacterWidthMap();

            // The bool matrices are dropped once converted, so from here on only the byte parts
            // hold glyph data.
            _characterList.Clear();

        }

        /// <summary>
        /// Packs one glyph column by column. Row j becomes bit j of the upper byte, and row j+8
        /// becomes bit j of the lower byte.
        /// </summary>
        private void ToUpperLowerPart(bool[][] characterMatrix)
        {
            int factor = Width == FontWidth.Extended ? 2 : 1;
            // In extended width every column is written twice, so a 6 pixel wide glyph gives 12
            // bytes per part.
            Byte[] upperPart = new Byte[Header.xPixel * factor];
            Byte[] lowerPart = new Byte[Header.xPixel * factor];
            BitArray bitArray = new BitArray(8);
            int upIdx = 0;
            int lowIdx = 0;
            int yPixel;
            int j;

            for (int i = 0; i < Header.xPixel; i++)
            {
                bitArray.Clear();
                // Rows past 8 never go into the upper byte. The row count is capped here so the
                // 8-bit BitArray is not indexed out of range.
                yPixel = (Header.yPixel > 8) ? 8 : Header.yPixel;
                for (j = 0; j < yPixel; j++)
                {
                    if (characterMatrix[j][i])
                    {
                        bitArray[j] = true;
                    }
                }
                // BitArray(8) holds exactly one byte, so CopyTo writes a single byte at upIdx.
                bitArray.ByteArray.CopyTo(upperPart, upIdx++);

                if (Width == FontWidth.Extended)
                {// Extended font width occupy each column twice.
                    bitArray.ByteArray.CopyTo(upperPart, upIdx++);
                }

                if (Height == FontHeight.Full)
                {// High font compilation with second half part.
                    bitArray.Clear();
                    // Rows past 16 are ignored. A 12 row font fills bits 0 to 3 of the lower byte
                    // and leaves the rest zero.
                    yPixel = (Header.yPixel < 16) ? Header.yPixel : 16;
                    for (j = 8; j < yPixel; j++)
                    {
                        if (characterMatrix[j][i])
                        {
                            bitArray[j - 8] = true;
                        }
                    }
                    bitArray.ByteArray.CopyTo(lowerPart, lowIdx++);

                    if (Width == FontWidth.Extended)
                    {// Extended font width occupy each column twice.
                        bitArray.ByteArray.CopyTo(lowerPart, lowIdx++);
                    }
                }
            }

            _characterUpperPart.Add(upperPart);
            // The lower part list is filled only for full height fonts, so in half height it stays
            // empty and CharLowerPart throws for every code.
            if (Height == FontHeight.Full)
            {// Save the additional low part of font.
                _characterLowerPart.Add(lowerPart);
            }
        }

        /// <summary>
        /// Only proportional fonts get spacing added. Fixed width fonts keep the raw widths.
        /// </summary>
        private void ConvertCharacterWidthMap()
        {
            if (Spacing != FontSpacing.Proprotional)
                return;

            for (int i = 0; i < _characterWidthMap.Length; i++)
			{
                // A glyph with no lit pixels, such as a space, gets the blank width so it still
                // takes up room.
                if (_characterWidthMap[i] == 0)
                {// Special handling for element code zero with only spaces instead of any pixels.
                    _characterWidthMap[i] += (byte)PropBlankWidth;
                }
			    // With a blank width of 3 and a space width of 1, an empty glyph ends up 4 wide
			    // and a 5 wide glyph ends up 6.
			    _characterWidthMap[i] += (byte)PropSpaceWidth;
			}

        }

        /// <summary>
        /// Gets the upper part of the font.
        /// </summary>
        /// <param name="mapCode">Mapping code of the character</param>
        /// <returns>Byte array (columns) of the visible character</returns>
        public Byte[] CharUpperPart(int mapCode)
        {
            if (mapCode < StartMapping || mapCode > EndMapping)
            {
                throw new ArgumentOutOfRangeException("mapCode");
            }
            // Map codes are offset by StartMapping, so the code equal to StartMapping is index 0.
            int charIndex = mapCode - StartMapping;

            // This second check catches a mapping range that is larger than the number of glyphs
            // actually loaded.
            if (charIndex >= _characterUpperPart.Count)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }

            return _characterUpperPart[charIndex];
        }

        /// <summary>
        /// Gets the lower part of the font.
        /// </summary>
        /// <param name="mapCode">Mapping code of the character</param>
        /// <returns>Byte array (columns) of the visible character</returns>
        public Byte[] CharLowerPart(int mapCode)
        {
            if (mapCode < StartMapping || mapCode > EndMapping)
            {
                throw new ArgumentOutOfRangeException("mapCode");
            }
            int charIndex = mapCode - StartMapping;

            if (charIndex >= _characterLowerPart.Count)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }

            return _characterLowerPart[charIndex];
        }
    }
}

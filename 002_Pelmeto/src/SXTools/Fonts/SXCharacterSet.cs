/*
 * Holds a bitmap character set: a header with cell size and first and last character code, one
 * bool matrix per code in that range, a width per character, four spacing values and a code page.
 * Load reads all of these from a binary file, and Store writes them back in the same order. The
 * two Create overloads build an empty set in memory. Every per-code accessor subtracts
 * startMapping from the code to index the character list and width map, so both need endMapping -
 * startMapping + 1 entries. SetCharacter keeps a glyph's width in step with its pixels; edits made
 * through GetCharacterReference need CalcCharacterWidth afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Media;

namespace Pelmeto.SXTools.Fonts
{
    /// <summary>
    /// PelmetoX File で定義された文字セットを管理するためのクラスです。
    /// </summary>
    public class SXCharacterSet
    {
        /// <summary>
        /// Gets the Height.
        /// </summary>
        public FontHeight Height
        {
            get { return _height; }
        }
        private FontHeight _height;

        /// <summary>
        /// Gets the font file path.
        /// </summary>
        public string FontFile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the prop space width.
        /// </summary>
        /// <value>The width of the prop space.</value>
        public int PropSpaceWidth
        {
            // Picks the half-height or full-height value by Height, which Load and Create derive
            // from the row count; any other Height gives 0.
            get
            {
                if (Height == FontHeight.Half)
                {
                    return _propSpaceHalfHight;
                }
                else if (Height == FontHeight.Full)
                {
                    return _propSpaceFullHight;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Same selection by Height as PropSpaceWidth, applied to the blank values.
        /// </summary>
        public int PropBlankWidth
        {
            get
            {
                if (Height == FontHeight.Half)
                {
                    return _propBlankHalfHight;
                }
                else if (Height == FontHeight.Full)
                {
                    return _propBlankFullHight;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// These four equal the values both Create overloads assign to the spacing and blank
        /// fields.
        /// </summary>
        public const int PROPSPACE_HALF_HIGHT = 1;

        public const int PROPSPACE_FULL_HIGHT = 2;

        public const int PROPBLANK_HALF_HIGHT = 4;

        public const int PROPBLANK_FULL_HIGHT = 6;

        /// <summary>
        /// SetAcalaLikeBorder treats a cell of at most this many rows as half height.
        /// </summary>
        public const int HALF_HIGHT = 8;

        public const int FULL_HIGHT = 16;

        /// <summary>
        /// The value CodePage takes after Create, and after loading a file that ends before the
        /// code-page field.
        /// </summary>
        public const int CODE_PAGE_PELMETO = -1;

        /// <summary>
        /// Gets the font spacing.
        /// </summary>
        /// <value>The font spacing.</value>
        public FontSpacing Spacing
        {
            // Interprets the header's raw fontSpacing: 1 maps to Mono, 2 to Proprotional, and
            // anything else to None.
            get
            {
                if (_charsetHeader.fontSpacing == 1)
                {
                    return FontSpacing.Mono;
                }
                else if (_charsetHeader.fontSpacing == 2)
                {
                    return FontSpacing.Proprotional;
                }
                else
                {
                    return FontSpacing.None;
                }
            }
        }

        /// <summary>
        /// 文字の左部分にブランクを設定します。
        /// </summary>
        public int LeftBorder
        {
            get
            {
                return _charsetHeader.lBorder;
            }
            // Accepts 0 through the cell width xPixel inclusive; a negative or wider value throws.
            // Create(CharsetHeader) passes the header's borders through here so they are checked
            // against the new width.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("LeftBorder");
                }
                if (value <= _charsetHeader.xPixel)
                {
                    _charsetHeader.lBorder = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("LeftBorder");
                }
            }
        }

        /// <summary>
        /// 文字の右部分にブランクを設定します。
        /// </summary>
        public int RightBorder
        {
            get
            {
                return _charsetHeader.rBorder;
            }
            // Same range rule as LeftBorder: 0 up to xPixel inclusive.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("RightBorder");
                }
                if (value <= _charsetHeader.xPixel)
                {
                    _charsetHeader.rBorder = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("RightBorder");
                }
            }
        }

        /// <summary>
        /// Gets of sets the code page for this character set.
        /// </summary>
        /// <value>The code page.</value>
        public int CodePage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the header infomation.
        /// </summary>
        /// <value>The header.</value>
        public CharsetHeader Header
        {
            get
            {
                return _charsetHeader;
            }
        }

        /// <summary>
        /// 文字セットに含まれる文字数を取得します。
        /// </summary>
        public int CharacterCount
        {
            get
            {
                return _characterList.Count;
            }
        }

        /// <summary>
        /// 文字ごとの文字幅を管理するテーブルを取得します。
        /// </summary>
        public int[] CharacterWidthMap
        {
            // Returns the stored array itself, indexed like the character list (code minus
            // StartMapping).
            get
            {
                return _characterWidthMap;
            }
        }

        /// <summary>
        /// 文字セットの先頭文字の文字コードを取得します。
        /// </summary>
        public int StartMapping
        {
            get
            {
                return _charsetHeader.startMapping;
            }
        }

        /// <summary>
        /// 文字セットの末尾の文字コードを取得します。
        /// </summary>
        public int EndMapping
        {
            get
            {
                return _charsetHeader.endMapping;
            }
        }

        /// <summary>
        /// One matrix per character code, in code order from startMapping; with startMapping 32,
        /// code 65 sits at index 33. Each matrix is indexed by row, then column.
        /// </summary>
        protected List<bool[][]> _characterList = new List<bool[][]>();

        private CharsetHeader _charsetHeader;

        private int _propSpaceHalfHight = 0;
        private int _propSpaceFullHight = 0;

        protected int _propBlankHalfHight = 0;
        protected int _propBlankFullHight = 0;

        /// <summary>
        /// Holds one zero entry until Load or Create sizes it to the character count.
        /// </summary>
        protected int[] _characterWidthMap = new int[1];


        /// <summary>
        /// 初期化を行う
        /// </summary>
        public SXCharacterSet()
        {
            this.FontFile = String.Empty;
            // -1 matches CODE_PAGE_PELMETO and is also used when a file has no code page field.
            this.CodePage = -1;
        }

        /// <summary>
        /// File からFontを読み込みます
        /// </summary>
        /// <param name="filePath"></param>
        public virtual void Load(string filePath)
        {
            // Any IOException, including the validation failures thrown below, resets FontFile to
            // empty before it is rethrown. FontFile therefore names a file only after a successful
            // load.
            try
            {
                CharsetHeader header;

                using (FileStream stream = File.OpenRead(filePath))
                {

                    CharsetHeaderFormatter headerFormatter = new CharsetHeaderFormatter();
                    header = (CharsetHeader)headerFormatter.Deserialize(stream);

                    // After the header the file holds, for each character, yPixel rows of xPixel
                    // four-byte cells. Then come charCount four-byte widths, four four-byte
                    // spacing values and an optional four-byte code page.
                    if (header.xPixel <= 0 || header.yPixel <= 0)
                    {
                        throw new IOException("pixel size");
                    }
                    if (header.startMapping < 0 || header.endMapping < header.startMapping)
                    {
                        throw new IOException("mapping");
                    }

                    // Computed in long arithmetic so extreme mapping values cannot overflow the
                    // expected count.
                    if (header.charCount != ((long)header.endMapping - header.startMapping + 1))
                    {
                        throw new IOException("charCount");
                    }

                    // Sizes are checked by dividing the bytes left, so no product can overflow.
                    // For xPixel 8 and yPixel 16, rowBytes is 32 and charBytes is 32 * 16 + 4 =
                    // 516, the extra 4 being the character's width entry; charCount may then be at
                    // most remaining / 516. The four trailing spacing values are not counted here
                    // and rely on the read checks further down.
                    long remaining = stream.Length - stream.Position;
                    long rowBytes = (long)header.xPixel * 4;
                    if (header.yPixel > remaining / rowBytes)
                    {
                        throw new IOException("xPix count");
                    }
                    long charBytes = rowBytes * header.yPixel + sizeof(int);
                    if (header.charCount > remaining / charBytes)
                    {
                        throw new IOException("charCount");
                    }

                    // Nothing above changes this object, so a file rejected by the header checks
                    // leaves the previously loaded set intact.
                    _characterList.Clear();

                    _charsetHeader = header;

                    // Height depends only on yPixel: more than 8 rows is Full, otherwise Half.
                    _height = this.GetFontHeight(header);

                    byte[] xPixBuf = new byte[_charsetHeader.xPixel * 4];
                    for (int i = _charsetHeader.startMapping; i <= _charsetHeader.endMapping; ++i)
                    {
                        bool[][] character = this.CreateCharacterMatrix(_charsetHeader.yPixel, _charsetHeader.xPixel);
                        for (int y = 0; y < _charsetHeader.yPixel; y++)
                        {
                            if (stream.Read(xPixBuf, 0, xPixBuf.Length) != xPixBuf.Length)
                            {
                                throw new IOException("xPix count");
                            }

                            int xIndex = 0;
                            // Each pixel occupies four bytes, but BitConverter.ToBoolean reads
                            // only the first byte of the cell, so any nonzero value there counts
                            // as lit.
                            for (int pos = 0; pos < xPixBuf.Length; pos += 4)
                            {
                                bool xPixVal = BitConverter.ToBoolean(xPixBuf, pos);
                                character[y][xIndex++] = xPixVal;
                            }
                        }

                        _characterList.Add(character);
                    }

                    // 文字幅マップを読み込む
                    byte[] widthBuf = new byte[sizeof(int)];
                    // Widths follow all glyph data, one four-byte int per character in code order,
                    // and replace whatever map was held before.
                    _characterWidthMap = new int[_charsetHeader.charCount];
                    for (int i = 0; i < _charsetHeader.charCount; ++i)
                    {
                        if (stream.Read(widthBuf, 0, widthBuf.Length) != widthBuf.Length)
                        {
                            throw new IOException("charWidth");
                        }

                        _characterWidthMap[i] = BitConverter.ToInt32(widthBuf, 0);
                    }

                    byte[] propBuf = new byte[sizeof(int)];
                    if (stream.Read(propBuf, 0, propBuf.Length) != propBuf.Length)
                    {
                        throw new IOException("_propSpaceHalfHight");
                    }
                    _propSpaceHalfHight = BitConverter.ToInt32(propBuf, 0);

                    if (stream.Read(propBuf, 0, propBuf.Length) != propBuf.Length)
                    {
                        throw new IOException("_propSpaceFullHight");
                    }
                    _propSpaceFullHight = BitConverter.ToInt32(propBuf, 0);

                    if (stream.Read(propBuf, 0, propBuf.Length) != propBuf.Length)
                    {
                        throw new IOException("_propBlankHalfHight");
                    }
                    _propBlankHalfHight = BitConverter.ToInt32(propBuf, 0);

                    if (stream.Read(propBuf, 0, propBuf.Length) != propBuf.Length)
                    {
                        throw new IOException("_propBlankFullHight");
                    }
                    _propBlankFullHight = BitConverter.ToInt32(propBuf, 0);

                    this.FontFile = filePath;

                    // A file that stops after the spacing values has no code page and loads with
                    // -1.
                    if (stream.Position >= stream.Length)
                    {
                        this.CodePage = -1;
                    }
                    else
                    {
                        if(stream.Read(propBuf, 0, propBuf.Length) != propBuf.Length)
                        {
                            throw new IOException("CodePage");
                        }
                        this.CodePage = BitConverter.ToInt32(propBuf, 0);
                    }
                }
            }
            catch (IOException)
            {
                this.FontFile = String.Empty;
                throw;
            }
        }

        /// <summary>
        /// File にFontを書き込みます
        /// </summary>
        /// <param name="filePath"></param>
        public virtual Boolean Store(string filePath)
        {
            // The character list and width map must both match the header's code range. The file
            // stores no counts of its own after the header, so Load reads back exactly that many
            // entries.
            if (_characterList.Count != (_charsetHeader.endMapping - _charsetHeader.startMapping + 1))
            {
                throw new System.FormatException("Incorrect Header");
            }
            if (_characterWidthMap.Length != (_charsetHeader.endMapping - _charsetHeader.startMapping + 1))
            {
                throw new System.FormatException("Incorrect Header");
            }

            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    CharsetHeaderFormatter headerFormatter = new CharsetHeaderFormatter();
                    headerFormatter.Serialize(stream, _charsetHeader);


                    foreach (bool[][] character in _characterList)
                    {
                        for (int y = 0; y < _charsetHeader.yPixel; y++)
                        {
                            // Pixels become 0 or 1 and each is written as a four-byte int,
                            // matching the four-byte cells Load reads.
                            byte[] xPixBuf = Array.ConvertAll(
                                character[y],
                                delegate(bool b)
                                {
                                    if (b == false)
                                    {
                                        return (byte)0;
                                    }
                                    else
                                    {
                                        return (byte)1;
                                    }
                                }
                            );

                            for (int i = 0; i < xPixBuf.Length; i++)
                            {
                                stream.Write(BitConverter.GetBytes((int)xPixBuf[i]), 0, sizeof(int));
                            }
                        }
                    }

                    // Widths, the four spacing values and the code page follow the pixel data in
                    // the order Load reads them.
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        for (int i = 0; i < _characterWidthMap.Length; ++i)
                        {
                            writer.Write(_characterWidthMap[i]);
                        }

                        writer.Write(_propSpaceHalfHight);
                        writer.Write(_propSpaceFullHight);
                        writer.Write(_propBlankHalfHight);
                        writer.Write(_propBlankFullHight);
                        writer.Write(this.CodePage);
                    }
                }
            }
            catch (IOException)
            {
                // Write failures return false rather than throwing, and FontFile keeps its earlier
                // value. The count checks above throw FormatException instead.
                return false;
            }
            this.FontFile = filePath;
            return true;
        }

        /// <summary>
        /// 指定した縦横ピクセル幅、文字の先頭文字コード、最終文字コードでFontを作成します。
        /// </summary>
        /// <param name="charWidth">生成する文字セットの1キャラクタを表示するのに必要なピクセル数。</param>
        /// <param name="charHeight">生成する文字セットの1キャラクタを表示するのに必要なピクセル数。</param>
        /// <param name="startMapping">生成する文字セットの先頭文字の文字コード。</param>
        /// <param name="endMapping">生成する文字セットの最終文字の文字コード。</param>
        /// <param name="spacing">生成する文字セットの文字幅。MonoSpaceもしくはPropotionalを指定できる。</param>
        public virtual void Create(int charWidth, int charHeight, int startMapping, int endMapping, FontSpacing spacing)
        {
            if (charWidth <= 0)
            {
                throw new ArgumentOutOfRangeException("charWidth");
            }
            if (charHeight <= 0)
            {
                throw new ArgumentOutOfRangeException("charHeight");
            }
            if (startMapping < 0)
            {
                throw new ArgumentOutOfRangeException("startMapping");
            }
            if (endMapping < 0 || endMapping < startMapping)
            {
                throw new ArgumentOutOfRangeException("endMapping");
            }

            // Rebuilds the header from the arguments; startMapping 32 and endMapping 126 give
            // charCount 95.
            _charsetHeader.xPixel = charWidth;
            _charsetHeader.yPixel = charHeight;
            _charsetHeader.startMapping = startMapping;
            _charsetHeader.endMapping = endMapping;
            _charsetHeader.charCount = _charsetHeader.endMapping - _charsetHeader.startMapping + 1;
            // Stored as the enum's numeric value; Spacing, SetCharacter and CalcCharacterWidth
            // treat 1 as mono and 2 as proportional.
            _charsetHeader.fontSpacing = (uint)spacing;

            // Borders are derived from the new cell size rather than kept from an earlier set.
            SetAcalaLikeBorder(ref _charsetHeader);

            // Chooses 1 or 2 by the same 8-row threshold GetFontHeight uses.
            _height = (FontHeight)(_charsetHeader.yPixel <= 8 ? 1 : 2);

            _propSpaceHalfHight = 1;
            _propSpaceFullHight = 2;

            _propBlankHalfHight = 4;
            _propBlankFullHight = 6;

            _characterList.Clear();

            // Every glyph starts blank and every width 0, so widths mean nothing until
            // SetCharacter or CalcCharacterWidth runs.
            for (int i = 0; i < _charsetHeader.charCount; ++i)
            {
                bool[][] character = this.CreateCharacterMatrix(_charsetHeader.yPixel, _charsetHeader.xPixel);
                _characterList.Add(character);
            }

            _characterWidthMap = new int[_charsetHeader.charCount];

            this.CodePage = -1;
        }

        /// <summary>
        /// 指定したヘッダ情報でFontを作成します。
        /// </summary>
        /// <param name="header">生成するフォントのヘッダ情報</param>
        public virtual void Create(CharsetHeader header)
        {
            if (header.xPixel <= 0)
            {
                throw new ArgumentOutOfRangeException("header.xPixel");
            }
            if (header.yPixel <= 0)
            {
                throw new ArgumentOutOfRangeException("header.yPixel");
            }
            if (header.startMapping < 0)
            {
                throw new ArgumentOutOfRangeException("header.startMapping ");
            }
            if (header.endMapping < 0 || header.endMapping < header.startMapping)
            {
                throw new ArgumentOutOfRangeException("header.endMapping");
            }
            if (header.charCount != (header.endMapping - header.startMapping + 1))
            {
                throw new ArgumentOutOfRangeException("header.charCount");
            }
            // Unlike the other Create overload, only spacing values 1 and 2 are accepted here.
            if (header.fontSpacing != 1 && header.fontSpacing != 2)
            {
                throw new ArgumentOutOfRangeException("header.fontSpacing");
            }

            // The header is stored before the border setters run, so their range checks compare
            // against the new xPixel.
            _charsetHeader = header;
            this.LeftBorder = header.lBorder;
            this.RightBorder = header.rBorder;

            _height = GetFontHeight(_charsetHeader);

            _propSpaceHalfHight = 1;
            _propSpaceFullHight = 2;

            _propBlankHalfHight = 4;
            _propBlankFullHight = 6;

            _characterList.Clear();

            for (int i = 0; i < _charsetHeader.charCount; ++i)
            {
                bool[][] character = this.CreateCharacterMatrix(_charsetHeader.yPixel, _charsetHeader.xPixel);
                _characterList.Add(character);
            }

            _characterWidthMap = new int[_charsetHeader.charCount];

            this.CodePage = -1;
        }


        /// <summary>
        /// 指定した文字コードの文字を取得します。
        /// </summary>
        /// <param name="mapCode">取得する文字の文字コード</param>
        /// <returns>指定した文字を表す bool型の2次元配列</returns>
        /// <remarks>
        /// 戻り値で返される2次元配列のインデックスは
        /// 1 次元目が高さ
        /// 2 次元目が横幅 となっています。
        /// 与えた文字コードが文字セットの文字数を超えていたら例外が出ます。
        /// </remarks>
        public virtual bool[][] GetCharacter(int mapCode)
        {
            // Codes outside startMapping to endMapping throw. The second check covers a character
            // list shorter than the header's range.
            if (mapCode < _charsetHeader.startMapping || _charsetHeader.endMapping < mapCode)
            {
                throw new ArgumentOutOfRangeException("mapCode");
            }

            int charIndex = mapCode - _charsetHeader.startMapping;
            if (charIndex >= _characterList.Count)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }

            // A fresh matrix is filled, so changes to the returned array never reach the stored
            // glyph.
            bool[][] retVal = this.CreateCharacterMatrix(_charsetHeader.yPixel, _charsetHeader.xPixel);
            CopyCharacterMatrix(_characterList[charIndex], retVal);

            return retVal;
        }

        /// <summary>
        /// 指定した文字コードに文字を設定します。
        /// </summary>
        /// <param name="mapCode">文字を設定する文字コード</param>
        /// <param name="characterMatrix">文字情報を格納した2次元配列</param>
        /// <remarks>
        /// characterMatrixで指定する配列のインデックスは
        /// 1 次元目は高さ
        /// 2 次元目は横幅 となっています
        /// 与えた文字コードが文字セットの文字数を超えていたら例外が出ます。
        /// </remarks>
        public virtual void SetCharacter(bool[][] characterMatrix, int mapCode)
        {
            if (mapCode < _charsetHeader.startMapping || _charsetHeader.endMapping < mapCode)
            {
                throw new ArgumentOutOfRangeException("mapCode");
            }

            int charIndex = mapCode - _charsetHeader.startMapping;
            if (charIndex >= _characterList.Count)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }

            // The caller's matrix is copied into the stored one, so it needs yPixel rows of xPixel
            // columns; otherwise CopyCharacterMatrix throws.
            bool[][] character = _characterList[charIndex];
            CopyCharacterMatrix(characterMatrix, character);

            // Mono glyphs get the full cell width, and proportional glyphs get their rightmost lit
            // column plus one. Any other spacing value leaves the entry unchanged.
            if (_charsetHeader.fontSpacing == 1)
            {
                _characterWidthMap[charIndex] = _charsetHeader.xPixel;
            }
            else if (_charsetHeader.fontSpacing == 2)
            {
                _characterWidthMap[charIndex] = this.CalcCharacterWidth(character);
            }
        }

        /// <summary>
        /// 指定した文字コードの文字を参照を取得します。
        /// </summary>
        /// <param name="mapCode">取得する文字の文字コード</param>
        /// <returns>指定した文字を表す bool型の2次元配列</returns>
        /// <remarks>
        /// 戻り値で返される2次元配列のインデックスは
        /// 1 次元目が高さ
        /// 2 次元目が横幅 となっています。
        /// 与えた文字コードが文字セットの文字数を超えていたら例外が出ます。
        /// </remarks>
        public virtual bool[][] GetCharacterReference(int mapCode)
        {
            if (mapCode < _charsetHeader.startMapping || _charsetHeader.endMapping < mapCode)
            {
                throw new ArgumentOutOfRangeException("mapCode");
            }

            int charIndex = mapCode - _charsetHeader.startMapping;
            if (charIndex >= _characterList.Count)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }

            // Returns the stored matrix itself. Edits change the set directly but leave the width
            // map as it was until CalcCharacterWidth() runs.
            return _characterList[charIndex];
        }

        /// <summary>
        /// 指定した文字コードの文字の文字サイズを取得します。
        /// </summary>
        /// <param name="mapCode">文字サイズを取得する文字コード</param>
        /// <returns>文字サイズ</returns>
        public int GetCharacterWidth(int mapCode)
        {
            if (mapCode < _charsetHeader.startMapping || _charsetHeader.endMapping < mapCode)
            {
                throw new ArgumentOutOfRangeException("mapCode");
            }

            int charIndex = mapCode - _charsetHeader.startMapping;
            if (charIndex >= _characterWidthMap.Length)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }
            return _characterWidthMap[charIndex];
        }

        private FontHeight GetFontHeight(CharsetHeader header)
        {
            if (header.yPixel > 8)
            {
                return FontHeight.Full;
            }
            else
            {
                return FontHeight.Half;
            }
        }


        /// <summary>
        /// 文字情報を管理する2次元配列のコピーを行います。
        /// </summary>
        private void CopyCharacterMatrix(bool[][] srcMatrix, bool[][] destMatrix)
        {
            // A row-length mismatch throws only when that row is reached, so earlier rows have
            // already been copied.
            if (srcMatrix.Length != destMatrix.Length)
            {
                throw new ArgumentOutOfRangeException("y dimension doesn´t match");
            }

            for (int i = 0; i < srcMatrix.Length; i++)
            {
                if (srcMatrix[i].Length != destMatrix[i].Length)
                {
                    throw new ArgumentOutOfRangeException("x dimension doesn´t match");
                }
                srcMatrix[i].CopyTo(destMatrix[i], 0);
            }
        }

        /// <summary>
        /// 文字情報から文字の横幅を計算します。
        /// </summary>
        private int CalcCharacterWidth(bool[][] characterMatrix)
        {
            // Scans every row for the rightmost lit column. Pixels reaching column 5 in any row
            // give width 6, and a blank glyph gives -1 + 1 = 0.
            int lastBitPix = -1;
            for (int y = 0; y < characterMatrix.Length; y++)
            {
                for (int x = 0; x < characterMatrix[y].Length; x++)
                {
                    if (characterMatrix[y][x])
                    {
                        lastBitPix = x > lastBitPix ? x : lastBitPix;
                    }
                }
            }
            return lastBitPix + 1;
        }

        /// <summary>
        /// 文字情報を管理する2次元配列を生成します。
        /// </summary>
        public bool[][] CreateCharacterMatrix(int y, int x)
        {
            // Outer index is the row and inner index the column; every cell starts false.
            bool[][] character = new bool[y][];

            for (int i = 0; i < y; ++i)
            {
                character[i] = new bool[x];
            }

            return character;
        }

        /// <summary>
        /// 文字幅マップを再計算
        /// </summary>
        public virtual void CalcCharacterWidth()
        {
            // Recomputes every entry with the same spacing rule SetCharacter applies to one glyph.
            // Needed after editing glyphs through GetCharacterReference.
            for (int i = 0; i < _characterList.Count; ++i)
            {
                if (_charsetHeader.fontSpacing == 2)
                {
                    _characterWidthMap[i] = CalcCharacterWidth(_characterList[i]);
                }
                else if (_charsetHeader.fontSpacing == 1)
                {
                    _characterWidthMap[i] = _charsetHeader.xPixel;
                }
            }
        }

        /// <summary>
        /// Chooses borders by cell size alone. A height up to HALF_HIGHT gives 0 on both sides, a
        /// taller cell up to 12 columns wide gives 1, and anything wider gives 2. So 8 by 8 gives
        /// 0, 12 wide by 16 high gives 1, and 16 by 16 gives 2.
        /// </summary>
        public static void SetAcalaLikeBorder(ref CharsetHeader header)
        {
            if (header.yPixel <= SXCharacterSet.HALF_HIGHT)
            {
                // acala半角タイプ
                header.lBorder = 0;
                header.rBorder = 0;
            }
            else if (header.xPixel <= 12)
            {
                // acala全角タイプ（側面なし）
                header.lBorder = 1;
                header.rBorder = 1;
            }
            else
            {
                // acala全角タイプ（側面あり）
                header.lBorder = 2;
                header.rBorder = 2;
            }
        }
    }
}

using System;

namespace Pelmeto.SXDisplay.SX502
{
    /// <summary>
    /// Contains all line specific data for SX-Device
    /// </summary>
    class LineBuffer
    {
        #region Constants

        /// <summary>
        /// Maximum rows
        /// </summary>
        public const int MAX_ROWS = 8;

        #endregion

        #region Variables

        /// <summary>
        /// One byte per column. Bit y holds row y, which is why Rows is capped at 8.
        /// </summary>
        private Byte[] _pixelPattern;
        private int[] _colorIndex;
        private ViewState[] _viewState;
        private int _columns;
        private int _visibleColumns;
        private int _position;
        private int _startScrollPosition;
        private int _rows;
        private bool _scroll;
        private bool _flash;

        #endregion

        #region Construtor


        /// <summary>
        /// Creates a line buffer for pixel data per line.
        /// Every field contains pixel data, color and (View)state.
        /// </summary>
        /// <param name="columns">Columns</param>
        /// <param name="visibleColumns">Visible columns</param>
        /// <param name="rows">Rows</param>
        public LineBuffer(int columns, int visibleColumns, int rows)
        {
            if (columns < 0)
            {
                throw new ArgumentOutOfRangeException("columns");
            }
            if (visibleColumns < 0)
            {
                throw new ArgumentOutOfRangeException("visibleColumns");
            }
            // Only the upper bound is checked. A negative row count makes every row lookup throw.
            if (rows > MAX_ROWS)
            {
                throw new ArgumentOutOfRangeException("rows");
            }

            _columns = columns;
            _visibleColumns = visibleColumns;
            _rows = rows;

            _pixelPattern = new Byte[columns];
            _colorIndex = new int[columns];
            _viewState = new ViewState[columns];

            Position = 0;
            ResetScrolling();
        } /* End of public LineBuffer(int columns, int visibleColumns, int rows) */

        #endregion

        #region Property

        /// <summary>
        /// Returns true when pixel is on. Otherwise false.
        /// </summary>
        /// <param name="x">Column</param>
        /// <param name="y">Row</param>
        public Boolean this[int x, int y]
        {
            get
            {
                if (x < 0 || x >= _pixelPattern.Length)
                {
                    throw new ArgumentOutOfRangeException("x");
                }
                if (y < 0 || y >= _rows)
                {
                    throw new ArgumentOutOfRangeException("y");
                }
                // With rows set to 3, only bits 0 to 2 can be read, and higher bits in the byte
                // are ignored.
                return ((_pixelPattern[x] & (1 << y)) != 0);
            }
        }


        /// <summary>
        /// Columns visible.
        /// </summary>
        public int VisibleColumns
        {
            get
            {
                return _visibleColumns;
            }
        }


        /// <summary>
        /// Columns of buffer.
        /// </summary>
        public int Columns
        {
            get
            {
                return _columns;
            }
        }


        /// <summary>
        /// Rows per line.
        /// </summary>
        public int Rows
        {
            get
            {
                return _rows;
            }
        }


        /// <summary>
        /// Write position. It changes when text is written to the display.
        /// Initial value is zero.
        /// </summary>
        public int Position
        {
            set
            {
                // Values outside 0 to Columns are ignored without an error. Columns means the
                // line is written up to its last column.
                if (value >= 0 && value <= _columns)
                {
                    _position = value;
                }
            }
            get
            {
                return _position;
            }
        }


        /// <summary>
        /// True when flashing state is active, otherwise false.
        /// </summary>
        public bool Flashing
        {
            get
            {
                return _flash;
            }
        }


        /// <summary>
        /// Scrolling start position. Initial value is the number of visible columns.
        /// </summary>
        public int StartScrollPosition
        {
            get
            {
                return _startScrollPosition;
            }
        }


        /// <summary>
        /// Current scroll position. Initial value is the number of visible columns.
        /// </summary>
        public int ScrollPosition { get; set; }


        /// <summary>
        /// True when scrolling state is active, otherwise false.
        /// </summary>
        public bool Scrolling
        {
            get
            {
                return _scroll;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Color index at column x
        /// </summary>
        /// <param name="x">Column</param>
        public int GetColorIndex(int x)
        {
            if (x < 0 || x >= _colorIndex.Length)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            return _colorIndex[x];
        }


        /// <summary>
        /// Sets color index at column x.
        /// </summary>
        /// <param name="x">Column</param>
        /// <param name="colorIndex">Color index</param>
        public void SetColorIndex(int x, int colorIndex)
        {
            if (x < 0 || x >= _colorIndex.Length)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            _colorIndex[x] = colorIndex;
        }


        /// <summary>
        /// Gets view state (like flashing, scrolling) at column x.
        /// </summary>
        /// <param name="x">Column</param>
        public ViewState GetViewState(int x)
        {
            if (x < 0 || x >= _viewState.Length)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            return _viewState[x];
        }


        /// <summary>
        /// Sets view state (like flashing, scrolling) at column x.
        /// </summary>
        /// <param name="x">Column</param>
        /// <param name="state">View state flag</param>
        public void SetViewState(int x, ViewState state)
        {
            if (x < 0 || x >= _viewState.Length)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            _viewState[x] = state;
            if ((state & ViewState.Flash) != 0)
            {
                _flash = true;
            }
            // Only the first scroll-flagged column sets the start. Later ones are ignored until
            // ResetScrolling runs.
            if (!_scroll && (state & ViewState.Scroll) != 0)
            {
                _scroll = true;
                _startScrollPosition = x;
            }
        }


        /// <summary>
        /// Resets everything.
        /// </summary>
        public void ResetContent()
        {
            // Colors and the scroll state are kept. Only pixels, view states, flashing and the
            // position are cleared.
            Position = 0;
            Array.Clear(_pixelPattern, 0, _pixelPattern.Length);
            for (int i = 0; i < _viewState.Length; i++)
            {
                _viewState[i] = ViewState.None;
            }
            _flash = false;
        }


        /// <summary>
        /// Resets scrolling.
        /// </summary>
        public void ResetScrolling()
        {
            _scroll = false;
            // A start equal to the visible width means no scroll area, and Scroll does nothing
            // while that holds.
            _startScrollPosition = _visibleColumns;
            ScrollPosition = _visibleColumns;
        }


        /// <summary>
        /// Writes one or more complete bytes (1st row pixel data). Position will be forwarded.
        /// </summary>
        /// <param name="columnPattern">Byte array with one or more bytes</param>
        /// <param name="offset">Offset to byte array start</param>
        /// <param name="length">Length of byte array</param>
        /// <param name="writePosition">Write position beginnning from here...</param>
        public bool Write(Byte[] columnPattern, int offset, int length, int writePosition)
        {
            if(columnPattern == null)
            {
                throw new ArgumentNullException("columnPattern");
            }

            if(offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset <0");
            }

            if(length < 0)
            {
                throw new ArgumentOutOfRangeException("length <0");
            }

            if(columnPattern.Length - offset < length)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            if(writePosition < 0)
            {
                throw new ArgumentOutOfRangeException("writePosition");
            }

            // A write that does not fit changes nothing and returns false. The caller has to
            // handle the overflow.
            if (_columns - writePosition < length)
            {// Not enough columns!
                return false;
            }

            // Insert the array to the string write position.
            Array.Copy( columnPattern, offset, _pixelPattern, writePosition, length );
            // A write ending exactly at the last column sets Position to Columns.
            Position = writePosition + length;
            return true;
        }

        /// <summary>
        /// Writes one or more complete bytes (1st row pixel data). Position will be forwarded.
        /// </summary>
        /// <param name="columnPattern">Byte array with one or more bytes</param>
        /// <param name="offset">Offset to byte array start</param>
        /// <param name="length">Length of byte array</param>
        public bool Write(Byte[] columnPattern, int offset, int length)
        {
            return Write( columnPattern, offset, length, Position );
        }

        /// <summary>
        /// Writes one or more complete bytes (1st row pixel data). Position will be forwarded.
        /// </summary>
        /// <param name="columnPattern">Byte array with one or more bytes</param>
        /// <param name="length">Length of byte array</param>
        public bool Write(Byte[] columnPattern, int length)
        {
            return Write(columnPattern, 0, length, Position);
        }
 
        /// <summary>
        /// Writes one or more complete bytes (1st row pixel data). Position will be forwarded.
        /// </summary>
        /// <param name="columnPattern">Byte array with one or more bytes.</param>
        public bool Write(Byte[] columnPattern)
        {
            return Write(columnPattern, 0, columnPattern.Length, Position);
        }
 

        /// <summary>
        /// Returns true when state flat is set at column, otherwise false.
        /// </summary>
        /// <param name="x">Column position</param>
        /// <param name="state">View state to compare</param>
        public Boolean IsViewState(int x, ViewState state)
        {
            if (x < 0 || x >= _viewState.Length)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            return ( (_viewState[x] & state) != 0 );
        }


        /// <summary>
        /// Scrolling...pixel data and color data will not be touched!
        /// </summary>
        /// <param name="columnJump">Scrolling jump relative to the current position.</param>
        public void Scroll(int columnJump)
        {
            if (columnJump < 0)
            {
                throw new ArgumentOutOfRangeException("columnJump");
            }

            if (StartScrollPosition < _visibleColumns)
            {// Scrolling start position must be smaller than
                // the number of visible columns in the scrolling area.
                ScrollPosition -= columnJump;
                // Wraps once the text has moved fully out, past the start minus the written
                // length. For example, with start 10, position 20 and a jump of 1, the wrap
                // happens when ScrollPosition falls below -11.
                if ( ScrollPosition < (StartScrollPosition - (Position + columnJump)) )
                {// Start scroll-in again.
                    ScrollPosition = this._visibleColumns;
                }
            }
        }

        #endregion


    } /* End of Class */
} /* End of Namespace */

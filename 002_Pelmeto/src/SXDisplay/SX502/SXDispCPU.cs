using System;
using System.Collections.Generic;
using System.Linq;


using System.Windows.Threading;
using Pelmeto.SXTools.Fonts;

namespace Pelmeto.SXDisplay.SX502
{
    /// <summary>
    /// Lays out characters into line buffers of LineBufferRows pixel rows each and transfers them
    /// to attached displays, or keeps only buffers for a virtual display. Both timers run on the
    /// dispatcher thread from construction until Dispose.
    /// </summary>
    public class SXDispCPU : IDisposable
    {
        // possible settings
        #region Settings
        // maximum number of SX502-Characters-Columns
        private const int SX502_MAX_COLUMNS = 0x1000;

        // Scroll timer constants
        private const int FLASH_INTERVAL = 500;

        // Scrolling constants
        private const int SCROLL_INTERVAL = 200; // at least 200ms
        /// <summary>
        /// Scroll adds this many columns per tick, every 200 ms.
        /// </summary>
        private const int SCROLL_COLUMN_JUMP = 8; // must be a multiple of 8

        #endregion

        #region private attributes

        // Resuorces
        private SX502FontDisposer _fontDisposer = null;
        private string _userFontHalfHeight = null;
        private string _userFontFullHeight = null;

        // Display
        private List<ISXDisplay> _displays = new List<ISXDisplay>();

        private IColorPalette _colorPalette = null;

        // Line buffer
        private List<LineBuffer> _lineBuffer = new List<LineBuffer>();

        /// <summary>
        /// Index into _lineBuffer where SetCharacter and SetBarGraph write; in grouped mode odd
        /// indices are lower halves.
        /// </summary>
        private int _currentLine = 0;
        private int _lineBufferRows = 0;
        private bool _virtualDisplay = false;
        private SXDispMode _virtualDisplayMode;
       
        // Flashing mechanism
        private bool _FlashPixelOn = true;
        private DispatcherTimer _flashTimer = new DispatcherTimer();

        // Scrolling mechanism
        private DispatcherTimer _scrollTimer = new DispatcherTimer();

        // IDisposable implementation
        bool _disposed = false;

        private enum CharacterPart { Upper, Lower };

        private enum PixelUpdateSource { Extern, FlashTimer, ScrollTimer };

        #endregion 

        #region constructor / destructor

        /// <summary>
        /// Constructor
        /// </summary>
        protected SXDispCPU(SX502FontDisposer fontDisposer)
        {
            _fontDisposer = fontDisposer;

            // Initialize timer attributes
            _flashTimer.Interval = TimeSpan.FromMilliseconds(FLASH_INTERVAL);
            // Both timers share one handler, which tells them apart by sender.
            _flashTimer.Tick += new EventHandler(OnTimer);

            _scrollTimer.Interval = TimeSpan.FromMilliseconds(SCROLL_INTERVAL);
            _scrollTimer.Tick += new EventHandler(OnTimer);

            // Start timers
            _flashTimer.Start();
            _scrollTimer.Start();                       
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~SXDispCPU()
        {
        }
        #endregion

        #region public propeties

        /// <summary>
        /// User font that has a height of one line.
        /// </summary>
        public string UserFontHalfHeight
        {
            set
            {
                _userFontHalfHeight = value;
            }
            get
            {
                return _userFontHalfHeight;
            }
        }

        /// <summary>
        /// User font that has a height of two lines.
        /// </summary>
        public string UserFontFullHeight
        {
            set
            {
                _userFontFullHeight = value;
            }
            get
            {
                return _userFontFullHeight;
            }
        }

        /// <summary>
        /// The colors that are used.
        /// </summary>
        public IColorPalette ColorPalette
        {
            get
            {
                return _colorPalette;
            }
        }
        #endregion

        #region private / protected propeties

        /// <summary>
        /// true, if a virtual display has been created.
        /// </summary>
        protected bool IsVirtualDisplay
        {
            get
            {
                return _virtualDisplay;
            }
        }

        /// <summary>
        /// Gets the number of display rows that are resposible for one line of the LineBuffer()).
        /// </summary>
        private int LineBufferRows
        {
            get
            {
                return _lineBufferRows;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Asigns a display to the SX502 display. Size of new display must not execiding maximum columns of
        /// the SX502. Height of new display must be multiple of number of linebuffer rows that are fitted to 1 line buffer;
        ///  display.LedY % LineBufferRows == 0 !
        /// </summary>
        /// <param name="display"></param>
        public void AddDisplay(ISXDisplay display)
        {
            // Real and virtual displays exclude each other; RemoveDisplays clears either kind.
            if (_virtualDisplay)
            {
                throw new InvalidOperationException("virtualDisplay allready exists");
            }

            if (display == null)
            {
                throw new ArgumentNullException("display");
            }

            if (display.LedX > SX502_MAX_COLUMNS)
            {
                throw new ArgumentOutOfRangeException("display.LedX");
            }

            // All displays must share the first display's mode, because row count and grouping are
            // taken from _displays[0] only.
            if(_displays.Count > 0)
            {
                if(display.DisplayMode != _displays[0].DisplayMode)
                {
                    throw new ArgumentOutOfRangeException("display.DisplayMode");
                }
            }

            // Palette and rows per line come from the first display alone; later ones only add
            // buffers.
            if(_displays.Count == 0)
            {
                // Get the used color palette
                _colorPalette = display.ColorPalette;
                
                // Save number of rows that int a Linebuffer
                _lineBufferRows = this.GetLineBufferRows(display.DisplayMode);
            }

            // A height of 16 in a mode with 8 rows gives two line buffers; 15 is rejected since a
            // partial line could not be mapped to pixels.
            if (display.LedY % LineBufferRows != 0)
            {
                throw new ArgumentOutOfRangeException("display.LedY");
            }
            
            // Register display
            _displays.Add(display);

            // Setup new LineBuffers
            for (int i = display.LedY; i > 0; i -= LineBufferRows)
            {
                // Every buffer can hold up to SX502_MAX_COLUMNS columns for scrolling, while only
                // LedX are visible.
                LineBuffer linebuffer = new LineBuffer(SX502_MAX_COLUMNS, display.LedX, LineBufferRows);
                
                // Add line buffer to list
                _lineBuffer.Add(linebuffer);
            }
        }

        /// <summary>
        /// Removes all displays and line buffers.
        /// </summary>
        /// <returns>the removed displays</returns>
        public List<ISXDisplay> RemoveDisplays()
        {
            List<ISXDisplay> oldDisplays = new List<ISXDisplay>(_displays);
            this._displays.Clear();
            _lineBuffer.Clear();
            _virtualDisplay = false;
            return oldDisplays;
        }

        /// <summary>
        ///  Registers a virtual display as SX502 display.
        /// </summary>
        /// <param name="pixelHeight"></param>
        /// <param name="pixelWidth"></param>
        /// <param name="displayMode"></param>
        public virtual void AddVirtualDisplay(int pixelHeight, int pixelWidth, SXDispMode displayMode)
        {
            if (_displays.Count != 0)
            {
                throw new InvalidOperationException("real Display allready exists");
            }

            if (pixelHeight <= 0)
            {
                throw new ArgumentOutOfRangeException("pixelHight");
            }

            if (pixelWidth <= 0 || pixelWidth > SX502_MAX_COLUMNS)
            {
                throw new ArgumentOutOfRangeException("pixelWidth");
            }

            // Setup from virtual display
            if(!_virtualDisplay)
            {
                _virtualDisplay = true;
                _virtualDisplayMode = displayMode;
                _lineBufferRows = this.GetLineBufferRows(_virtualDisplayMode);
            }
            else
            {
                if (displayMode != _virtualDisplayMode)
                {
                    throw new ArgumentOutOfRangeException("displayMode");
                }
            }

            // check parameters
            if (pixelHeight % LineBufferRows != 0)
            {
                throw new ArgumentOutOfRangeException("pixelHeight");
            }

            // Setup buffer
            while (pixelHeight > 0)
            {
                LineBuffer linebuffer = new LineBuffer(SX502_MAX_COLUMNS, pixelWidth, LineBufferRows);

                // Add line buffer to list
                _lineBuffer.Add(linebuffer);

                pixelHeight -= LineBufferRows;
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Clears the whole line buffer. The entire bar is set to defalut.
        /// </summary>
        protected void ResetLineBuffer()
        {
            this._currentLine = 0;

            for (int i = 0; i < _lineBuffer.Count; i++)
            {
                this.ResetLineBuffer(i);
            }
        }

        /// <summary>
        /// Clears a line buffer. The line is set to defalut.
        /// </summary>
        protected void ResetLineBuffer(int line)
        {
            if (line < 0 || line >= _lineBuffer.Count)
            {
                return;
            }

            // Clear line buffer
            _lineBuffer[line].ResetContent();
        }

        /// <summary>
        /// Ends a amll scrolling overflow (if any);
        /// </summary>
        protected void ResetScrolling()
        {
            for (int i = 0; i < _lineBuffer.Count; i++)
            {
                this.ResetScrolling(i);
            }
        }

        /// <summary>
        /// Ends a small scolling overflow.
        /// </summary>
        /// <param name="line"></param>
        protected void ResetScrolling(int line)
        {
            if (line < 0 || line >= _lineBuffer.Count)
            {
                return;
            }

            _lineBuffer[line].ResetScrolling();
        }

        /// <summary>
        /// set character pattern to linebuffer. In the current line comming from cursor position;
        /// </summary>
        /// <param name="charMapCode"></param>
        /// <param name="font"></param>
        /// <param name="lineBreak"></param>
        /// <returns>true, if the pattern could be set; 
        /// false, if the pattern couldn't be set</returns>
        protected bool SetCharacter(int charMapCode, int colorIndex, SXFonts font, ViewState viewState, bool lineBreak)
        {
            SX502CharacterSet characterSet = GetCharacterSet(font);
            if (characterSet == null)
            {
                // Font is off
                return true;
            }

            bool characterAssigned = false;
            while (!characterAssigned)
            {
                // Even lines are upper halves and odd lines lower halves of a grouped pair, e.g.
                // line 3 is the lower half of pair 2 and 3.
                bool charInLowerLine = ((_currentLine + 1) % 2 == 0);

                // Adjust current line for grouped lines
                if (characterSet.Height == FontHeight.Full && DisplayLinesGrouped())
                {
                    if (charInLowerLine)
                    {
                        // Set cursor in upper line
                        _currentLine--;
                        charInLowerLine = false;
                    }

                    // Use left line position
                    SyncLinePosition(_currentLine);
                }

                // Scan line pattern
                int width;
                byte[] pattern = GetCharacterPart(characterSet, charMapCode, CharacterPart.Upper, out width);
                // A half-height pattern in the lower line is shifted down one pixel row; a set top
                // bit is lost.
                pattern = ((charInLowerLine && DisplayLinesGrouped()) == true) ? ShiftCharacterToBottom(pattern) : pattern;

                // Update current line
                characterAssigned = SetLineBuffer(_currentLine, pattern, width, colorIndex, viewState);

                // Update next line
                if (characterSet.Height == FontHeight.Full && !charInLowerLine)
                {
                    // Double pattern: update lower part
                    characterAssigned = characterAssigned 
                        && SetLineBuffer(_currentLine + 1, characterSet.CharLowerPart(charMapCode), width, colorIndex, viewState);
                }

                // No need for a line break, return
                if (!lineBreak)
                {
                    return characterAssigned;
                }

                // Perform line break if neccessary
                if (!characterAssigned)
                {
                    // A full-height character skips two lines so it starts on the next pair.
                    _currentLine++;
                    if (characterSet.Height == FontHeight.Full)
                    {
                        _currentLine++;
                    }

                    // All lines are used: the character is dropped and the cursor stays past the
                    // last line.
                    if (_currentLine >= _lineBuffer.Count)
                    {
                        // Couldn't assign character, well done
                        return false;
                    }
                }
            }

            // Reached only after a successful write.
            return true;
        }

        /// <summary>
        /// Asigns a character to a specified position. Position must be within the currently visible line-content.
        /// </summary>
        /// <param name="charMapCode"></param>
        /// <param name="font"></param>
        /// <param name="line"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        protected int OverwriteCharacter(int charMapCode, int colorIndex, SXFonts font, ViewState viewState, int line, int position)
        {
            if (line < 0 || line >= _lineBuffer.Count)
            {
                throw new ArgumentOutOfRangeException("line");
            }

            SX502CharacterSet characterSet = GetCharacterSet(font);
            if (characterSet == null)
            {
                //Font is off 
                return 0;
            }

            // Same upper and lower line rules as SetCharacter, but on the given line and without
            // moving the cursor or aligning positions.
            bool charInLowerLine = ((line + 1) % 2 == 0);

            // Adjust current line for grouped lines
            if(characterSet.Height == FontHeight.Full && DisplayLinesGrouped())
            {
                if(charInLowerLine)
                {                
                    // Set cursor in upper line
                    line--;
                    charInLowerLine = false;
                }               
            }

            // Scan line pattern
            int width;
            byte[] pattern = GetCharacterPart(characterSet, charMapCode, CharacterPart.Upper, out width);
            pattern = ((charInLowerLine && DisplayLinesGrouped()) == true) ? ShiftCharacterToBottom(pattern) : pattern;

            // Update current line
            int retWidth = OverwriteLineBuffer(line, pattern, width, colorIndex, viewState, position);

            // Update next line
            if (characterSet.Height == FontHeight.Full && !charInLowerLine)
            {
                // Double pattern: update lower part
                OverwriteLineBuffer(line + 1, characterSet.CharLowerPart(charMapCode), width, colorIndex, viewState, position);
            }

            return retWidth;
        }

        /// <summary>
        /// Writes a solid bar of columns pixels wide with every row set, cut to the room left
        /// unless the line scrolls. Returns false when the bar was cut and no next line exists.
        /// </summary>
        protected bool SetBarGraph(int columns, int colorIndex, SXFonts font, ViewState viewState)
        {
            if (columns < 0)
            {
                throw new ArgumentOutOfRangeException("columns");
            }

            // Scan font information
            SX502CharacterSet characterSet = this.GetCharacterSet(font);
            if (characterSet == null)
            {
                //font is off
                return true;
            }

            bool charInLowerLine = ((_currentLine + 1) % 2 == 0);

            // Adjust current line for grouped lines
            if (characterSet.Height == FontHeight.Full && DisplayLinesGrouped())
            {
                if (charInLowerLine)
                {
                    // Set cursor in upper line
                    _currentLine--;
                    charInLowerLine = false;
                }

                // Use left line position
                SyncLinePosition(_currentLine);
            }

            // Build bar graph pattern

            // Each column of filled with pixel
            byte colFull = 0xff;

            // Build pattern
            byte[] pattern = new byte[columns];
            int i;
            for (i = 0; i < pattern.Length; i++)
            {
                pattern[i] = colFull;
            }

            // Limit bar height if proposed line is too long to assign
            int height = columns;
            // A scrolling line may take the full buffer width, so only a non-scrolling line is cut
            // at the visible edge.
            if (columns > (_lineBuffer[_currentLine].VisibleColumns - _lineBuffer[_currentLine].Position)
                && !_lineBuffer[_currentLine].Scrolling
                && (viewState & ViewState.Scroll) == 0    
                )
            {
                height = _lineBuffer[_currentLine].VisibleColumns - _lineBuffer[_currentLine].Position;
            }

            // Set bar graph pattern

            // Update current line
            SetLineBuffer(_currentLine, pattern, height, colorIndex, viewState);

            // Update next line
            if (characterSet.Height == FontHeight.Full && !charInLowerLine)
            {
                // Double pattern: update lower part
                SetLineBuffer(_currentLine + 1, pattern, height, colorIndex, viewState);
            }

            // Despite its name this is the index of the next free line after the bar; a
            // full-height bar skips two.
            int upperLine = _currentLine + 1;
            if(characterSet.Height == FontHeight.Full)
            {
                upperLine++;
            }

            return (height == columns || upperLine < _lineBuffer.Count);
        }

        /// <summary>
        /// Moves the cursor to the next line; wraps to the first line after the last one.
        /// </summary>
        /// <returns>true, if cursor didn't wrap</returns>
        protected bool NextLine()
        {
            // The increment happens inside the condition, so the cursor moves even when it then
            // wraps to 0.
            if ((_currentLine = _currentLine + 1) < _lineBuffer.Count)
            {
                return true;
            }

            _currentLine = 0;
            return false;
        }

        /// <summary>
        /// Moves the cursor to the previous line; stays at the first line.
        /// </summary>
        /// <returns>true, if cursor didn't wrap.</returns>
        protected bool PreviousLine()
        {
            // Going back from line 0 stays at 0 and returns false.
            if ((_currentLine = _currentLine - 1) >= 0)
            {
                return true;
            }

            _currentLine = 0;
            return false;
        }

        /// <summary>
        /// Sync scolling overflows.
        /// Update display.
        /// </summary>
        protected void Update()
        {
            // Scroll positions of grouped pairs are aligned before pixels are drawn so both halves
            // of a character move together.
            this.SyncScrolling();
            if (this.UpdateDisplayPixelEx(PixelUpdateSource.Extern))
            {
                this.UpdateDisplay();
            }
        }

        #endregion

        #region private methods

        private bool SetLineBuffer(int line, byte[] columnPattern, int patternLength, int colorIndex, ViewState viewState)
        {
            if (line < 0)
            {
                throw new ArgumentOutOfRangeException("line");
            }

            // Perform line break please
            if (line >= _lineBuffer.Count)
            {
                return true;
            }

            // Get left position
            int xStart = _lineBuffer[line].Position;

            // Assign character to line buffer
            int lineLength;
            // Scrolling content may use all buffer columns; static content must fit the visible
            // width.
            if (_lineBuffer[line].Scrolling || (viewState & ViewState.Scroll) != 0)
            {
                lineLength = _lineBuffer[line].Columns;
            }
            else
            {
                lineLength = _lineBuffer[line].VisibleColumns;
            }

            // All or nothing: a pattern that does not fit is never partly written.
            if (xStart + patternLength > lineLength)
            {
                // line is full
                return false;
            }

            // Set line positon and coloor
            _lineBuffer[line].Write(columnPattern, patternLength);
            
            // Copy color index info
            for (int i = xStart; i < xStart + patternLength; i++)
            {
                _lineBuffer[line].SetColorIndex(i, colorIndex);
                _lineBuffer[line].SetViewState(i, viewState);
            }

            return true;
        }

        /// <summary>
        /// Writes a pixel pattern into a line at the given position. The line's own position is restored afterwards.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="columnPattern"></param>
        /// <param name="patternLength"></param>
        /// <param name="colorIndex"></param>
        /// <param name="viewState"></param>
        /// <param name="position"></param>
        /// <returns>the line position after the written pattern; 
        /// 0, if the pattern couldn't be written or the line doesn't exist</returns>
        private int OverwriteLineBuffer(int line, byte[] columnPattern, int patternLength, int colorIndex, ViewState viewState, int position)
        {
            if (line < 0)
            {
                throw new ArgumentOutOfRangeException("line");
            }

            // Perform line break please
            if (line >= _lineBuffer.Count)
            {
                return 0;
            }

            // Position is checked against buffer width, not visible width; SetLineBuffer still
            // rejects a pattern that runs past the allowed length.
            if (position < 0 || position >= _lineBuffer[line].Columns)
            {
                throw new ArgumentOutOfRangeException("position");
            }

            // The line's own write position is saved so overwriting does not move where later
            // appended text goes.
            int tmpPos = _lineBuffer[line].Position;
            _lineBuffer[line].Position = position;

            // Fill into line buffer
            bool retBool = this.SetLineBuffer(line, columnPattern, patternLength, colorIndex, viewState);

            int iOutPos = _lineBuffer[line].Position;
            _lineBuffer[line].Position = tmpPos;

            if(!retBool)
            {
                return 0;
            }

            return iOutPos;
        }

        /// <summary>
        /// Gets the character set of a font.
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        protected SX502CharacterSet GetCharacterSet(SXFonts font)
        {
            switch (font)
            {
                // User fonts are looked up by name; a null result means the font is off and
                // callers write nothing.
                case SXFonts.UserHalfHight:
                    return _fontDisposer.GetUserFont(_userFontHalfHeight);

                case SXFonts.UserFullHight:
                    return _fontDisposer.GetUserFont(_userFontFullHeight);

                default:
                    return _fontDisposer.Acala(font);
            }
        }

        /// <summary>
        /// Synchronizes the left positions of concerned lines.
        /// </summary>
        private void SyncScrolling()
        {
            // Scrolling left positions only synced if line are grouped
            if (!DisplayLinesGrouped())
            {
                return;
            }

            // Lines are grouped
            for (int i = 0; i < _lineBuffer.Count; i += 2)
            {
                // Is upper line in scrolling state?
                if (_lineBuffer[i].Scrolling)
                {
                    // Is there a lower line?
                    if (i + 1 >= _lineBuffer.Count)
                    {
                        return;
                    }

                    // Is lower line in scrolling state?
                    if (_lineBuffer[i + 1].Scrolling)
                    {
                        // Try to synchronize lines

                        // Scroll pass
                        int upperScrollPass = _lineBuffer[i].Position - _lineBuffer[i].StartScrollPosition;
                        int lowerScrollPass = _lineBuffer[i + 1].Position - _lineBuffer[i + 1].StartScrollPosition;

                        //Which line scolls slower?
                        if (upperScrollPass < lowerScrollPass)
                        {
                            // upper line needs catching up, jump to max position
                            _lineBuffer[i].Position += (lowerScrollPass - upperScrollPass);
                        }
                        else if (lowerScrollPass < upperScrollPass)
                        {
                            // lower line or needs catching up, jump to max position
                            _lineBuffer[i + 1].Position += (upperScrollPass - lowerScrollPass);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Aligns the positions of a grouped upper and lower line.
        /// </summary>
        /// <param name="upperLine"></param>
        private void SyncLinePosition(int upperLine)
        {
            // Only sync line positions if lines are grouped
            if (!DisplayLinesGrouped())
            {
                return;
            }

            // Do upper and lower line exist?
            if (upperLine + 1 >= _lineBuffer.Count)
            {
                return;
            }
            
            int lowerLine = upperLine + 1;

            // One of the lines need catching up

            // Which line is top?
            if (_lineBuffer[upperLine].Position > _lineBuffer[lowerLine].Position)
            {
                // Is upper line scrolling and lower not?
                if (_lineBuffer[upperLine].Scrolling && !_lineBuffer[lowerLine].Scrolling)
                {
                    // Is the scolling start position behind the shift position
                    if (_lineBuffer[upperLine].StartScrollPosition >= _lineBuffer[lowerLine].Position)
                    {
                        // Do not display from hereon
                        _lineBuffer[lowerLine].SetViewState(_lineBuffer[upperLine].StartScrollPosition, ViewState.Scroll);
                    }
                    else
                    {
                        // Do not display from hereon
                        _lineBuffer[lowerLine].SetViewState(_lineBuffer[lowerLine].Position, ViewState.Scroll);
                    }
                }

                // Shift lower line
                _lineBuffer[lowerLine].Position = _lineBuffer[upperLine].Position;
                return;
            }
            else if (_lineBuffer[upperLine].Position < _lineBuffer[lowerLine].Position)
            {
                // Is upper line scrolling and lower not?
                if (_lineBuffer[lowerLine].Scrolling && !_lineBuffer[upperLine].Scrolling)
                {
                    // Is the scolling start position behind the shift position
                    if (_lineBuffer[lowerLine].StartScrollPosition >= _lineBuffer[upperLine].Position)
                    {
                        // Do not display from hereon
                        _lineBuffer[upperLine].SetViewState(_lineBuffer[lowerLine].StartScrollPosition, ViewState.Scroll);
                    }
                    else
                    {
                        // Do not display from hereon
                        _lineBuffer[upperLine].SetViewState(_lineBuffer[upperLine].Position, ViewState.Scroll);
                    }
                }

                // Shift upper line
                _lineBuffer[upperLine].Position = _lineBuffer[lowerLine].Position;
                return;
            }
            
            return;
        }

        /// <summary>
        /// Updates displays.
        /// </summary>
        private void UpdateDisplay()
        {
            foreach (ISXDisplay display in _displays)
            {                
                // Display
                display.UpdateDisplay();
            }
        }
        

        /// <summary>
        /// Transfers the line buffers to the display pixels.
        /// </summary>
        /// <param name="source"></param>
        /// <returns>false, if nothing was changed</returns>
        private bool UpdateDisplayPixelEx(PixelUpdateSource source)
        {
            // No display to set
            if (_virtualDisplay)
            {
                return false;
            }

            bool displayChanged = false;
            for (int line = 0; line < _lineBuffer.Count; line++)
            {
                // Proceed if flashing source asked for flashing lines to be updated
                if (source == PixelUpdateSource.FlashTimer && !_lineBuffer[line].Flashing)
                {
                    continue;
                }

                // Proceed if scrolling source asked for scrolling lines to be updated
                if (source == PixelUpdateSource.ScrollTimer && !_lineBuffer[line].Scrolling)
                {
                    continue;
                }

                // Try to update pixel pattern     
                displayChanged = true;

                // While ScrollPosition is still before StartScrollPosition, content starts that
                // many columns later; past it there is no shift.
                int displayColShift = (_lineBuffer[line].ScrollPosition >= _lineBuffer[line].StartScrollPosition)
                    ? 0
                    : _lineBuffer[line].StartScrollPosition - _lineBuffer[line].ScrollPosition;

                // Range through visible display columns
                for (int x = 0; x < _lineBuffer[line].VisibleColumns; x++)
                {
                    // Transfer column
                    if (x < _lineBuffer[line].StartScrollPosition)
                    {
                        // Columns with buffer coords above StartScrollPosition are always showed
                        UpdateDisplayPixelColumn(line, x, x);
                    }
                    else if(x >= _lineBuffer[line].ScrollPosition)
                    {
                        // displayColShift counts up per shown column and serves as the buffer
                        // column passed in.
                        ScrollLineColumnToDisplayPixel(line, displayColShift, x);
                        displayColShift++;
                    }
                    else
                    {
                        // Scrolling background
                        ClearDisplayPixelColumn(line, x);
                    }

                    // Procceed with next column
                }
            }
            return displayChanged;
        }

        /// <summary>
        /// Shows a scrolled buffer column on a display column, or clears it if it is outside the scrolled content.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="xBuffer"></param>
        /// <param name="xDisplay"></param>
        private void ScrollLineColumnToDisplayPixel(int line, int xBuffer, int xDisplay)
        {
            if (xBuffer < _lineBuffer[line].StartScrollPosition)
            {
                ClearDisplayPixelColumn(line, xDisplay);
                return;
            }
            else if (xBuffer < _lineBuffer[line].Position)
            {
                UpdateDisplayPixelColumn(line, xBuffer, xDisplay);
                return;
            }
            else
            {
                ClearDisplayPixelColumn(line, xDisplay);
                return;
            }
        }

        private void UpdateDisplayPixelColumn(int line, int xBuffer, int xDisplay)
        {
            int yDisplayOffset;
            ISXDisplay display = GetDisplay(line, out yDisplayOffset);

            int yFirstVisible = LineBufferRows * line;
            int pixelTemp;
            int yDislayCol = 0;
            for (int y = yFirstVisible; y < yFirstVisible + LineBufferRows; y++)
            {                   
                // Invert pixelcolor
                if (_lineBuffer[line][xBuffer, yDislayCol] ^ _lineBuffer[line].IsViewState(xBuffer, ViewState.Invers))
                {
                    // -1 means off; a flashing pixel is off in every other 500 ms phase.
                    pixelTemp = -1;

                    // Pixel visible for normal or flash state
                    if (!_lineBuffer[line].IsViewState(xBuffer, ViewState.Flash) ||
                        (_lineBuffer[line].IsViewState(xBuffer, ViewState.Flash) && _FlashPixelOn))
                    {
                        // Pixel can be cursor unless its scrolling
                        pixelTemp = (!_lineBuffer[line].IsViewState(xBuffer, ViewState.Cursor)) ? _lineBuffer[line].GetColorIndex(xBuffer) : _colorPalette.CursorColorIndex;
                    }
                }
                else
                {
                    pixelTemp = -1;                  
                }

                // Rows below the owning display's height are not drawn.
                if (y >= display.LedY + yDisplayOffset)
                {
                    //Not enough pixel
                    return;
                }

                display.SetPixel(xDisplay, y - yDisplayOffset, pixelTemp);
                yDislayCol++;
                
            }
        }

        private void ClearDisplayPixelColumn(int line, int x)
        {
            int yDisplayOffset;
            ISXDisplay display = GetDisplay(line, out yDisplayOffset);

            int yTopLine = LineBufferRows * line;
            for (int y = yTopLine; y < yTopLine + LineBufferRows; y++)
            {
                // Find out witch display has to be set
                if (y - yDisplayOffset >= display.LedY)
                {
                    //Not enough pixel
                    return;
                }

                display.SetPixel(x, y - yDisplayOffset, -1);
            }
        }

        /// <summary>
        /// Gets the display that shows a line and the display's vertical pixel offset.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="yDisplayOffset"></param>
        private ISXDisplay GetDisplay(int line, out int yDisplayOffset)
        {
            if (line < 0 || line >= _lineBuffer.Count)
            {
                throw new ArgumentOutOfRangeException("line");
            }

            yDisplayOffset = 0;

            int linesAdded = 0;
            foreach (ISXDisplay display in _displays)
            {
                linesAdded += (display.LedY / LineBufferRows);
                if (line < linesAdded)
                {
                    return display;
                }

                yDisplayOffset += display.LedY;
            }

            // Reached only if the buffers do not match the displays.
            throw new ArgumentException("line");
        }

        /// <summary>
        /// Can only overflow on underlining  characters
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        private byte[] ShiftCharacterToBottom(byte[] character)
        {
            byte[] retData = new byte[character.Length];
            character.CopyTo(retData, 0);
            for (int i = 0; i < retData.Length; i++)
            {
                // Moves each column byte one pixel row down; the top bit is lost.
                retData[i] = (byte)(retData[i] << 1);
            }
            return retData;
        }

        /// <summary>
        /// Translates display mode to count of rows that in form one line.
        /// </summary>
        /// <param name="displayMode"></param>
        /// <returns></returns>
        private int GetLineBufferRows(SXDispMode displayMode)
        {
            switch (displayMode)
            {
                // Both 8-row modes give 8 rows per buffer; SXLine16 pairs two buffers per
                // character row, see DisplayLinesGrouped.
                case SXDispMode.SXLine8:
                case SXDispMode.SXLine16:
                    return 8;

                case SXDispMode.SXLine7:
                case SXDispMode.SX5x7:
                    return 7;

                case SXDispMode.SXMatrix:
                    throw new NotImplementedException("SXDispMode.SXMatrix");

                default:
                    throw new NotImplementedException("SXDispMode");
            }
        }

        /// <summary>
        /// Returns true, if two lines are displayed in one line buffer.
        /// </summary>
        /// <returns></returns>
        private bool DisplayLinesGrouped()
        {
            // With only a virtual display, lines are never grouped, whatever the virtual mode.
            if(_displays.Count == 0)
            {
                return false;
            }

            switch (_displays[0].DisplayMode)
            {
                case SXDispMode.SXLine8:
                case SXDispMode.SXLine7:
                case SXDispMode.SX5x7:
                case SXDispMode.SXMatrix:
                    return false;

                case SXDispMode.SXLine16:
                    return true;

                default:
                    throw new NotImplementedException("SXDispMode");

            }
        }

        private byte[] GetCharacterPart(SX502CharacterSet characterSet, int mapCode, CharacterPart part, out int width)
        {
            // Get character info
            byte[] pattern;
            if (part == CharacterPart.Upper)
            {
                pattern = characterSet.CharUpperPart(mapCode);
            }
            else if (part == CharacterPart.Lower)
            {
                pattern = characterSet.CharLowerPart(mapCode);
            }
            else
            {
                throw new NotImplementedException("CharacterPart");
            }

            // Install parting of the characters
            SXDispMode displayMode = (!this._virtualDisplay)
                ? this._displays[0].DisplayMode
                : this._virtualDisplayMode;

            // SX502 mode
            if (characterSet.Spacing == FontSpacing.Proprotional)
            {
                switch (displayMode)
                {
                    case SXDispMode.SXLine7:
                    case SXDispMode.SXLine8:
                    case SXDispMode.SXLine16:
                        width = characterSet.GetCharacterWidth(mapCode);
                        break;

                    case SXDispMode.SX5x7:
                        // In 5x7 mode proportional fonts take a fixed 5 columns.
                        width = 5;
                        break;

                    case SXDispMode.SXMatrix:
                        throw new NotImplementedException("SXDispMode.SXMatrix");

                    default:
                        throw new NotImplementedException("SXDispMode");
                }
            }
            else
            {
                switch (displayMode)
                {
                    case SXDispMode.SXLine7:
                    case SXDispMode.SXLine8:
                    case SXDispMode.SXLine16:
                        width = pattern.Length;
                        break;

                    case SXDispMode.SX5x7:
                        // Fixed fonts in 5x7 mode are cut to a multiple of 5 columns, e.g. 12
                        // columns give 10.
                        width = (pattern.Length / 5) * 5;
                        break;

                    case SXDispMode.SXMatrix:
                        throw new NotImplementedException("SXDispMode.SXMatrix");

                    default:
                        throw new NotImplementedException("SXDispMode");
                }
            }

            return pattern;
        }

        /// <summary>
        /// Handles the flash and scroll timers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTimer(Object sender, EventArgs args)
        {
            // The flash tick flips the on phase before redrawing, so flashing pixels toggle every
            // FLASH_INTERVAL.
            if ((DispatcherTimer)sender == _flashTimer)
            {
                this._FlashPixelOn = !this._FlashPixelOn;

                // Update display
                if (this.UpdateDisplayPixelEx(PixelUpdateSource.FlashTimer))
                {
                    this.UpdateDisplay();
                }
            }
            else if ((DispatcherTimer)sender == _scrollTimer)
            {
                // Scroll lines
                this.Scroll();

                // Update display
                if (this.UpdateDisplayPixelEx(PixelUpdateSource.ScrollTimer))
                {
                    this.UpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Scrolls all scrolling lines.
        /// </summary>
        private void Scroll()
        {
            foreach(LineBuffer lineBuffer in _lineBuffer)
            {
                if (lineBuffer.Scrolling)
                {
                    lineBuffer.Scroll(SCROLL_COLUMN_JUMP);
                }
            }
        }     

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The IDisposable implementation.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    _flashTimer.Stop();
                    _scrollTimer.Stop();

                    _disposed = true;
                }
            }
        }

        #endregion
    }
}

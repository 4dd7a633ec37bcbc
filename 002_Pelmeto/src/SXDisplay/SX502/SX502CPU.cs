/*
 * Drives an SX502 display: a command string with $-prefixed codes is expanded through optional
 * custom macros, parsed character by character into formatted characters on the base display, and
 * split into pages when the display runs out of room. SetCommand either stores variable content
 * ($VE, $VP) or resets all state and parses the first page. Page, UpdatePage and PageToPosition
 * re-parse from saved command and variable offsets. Two dispatcher timers drive automatic paging
 * and periodic refresh of time and date content; on a virtual display a thread-pool timer replaces
 * the paging one, so most parsing runs under _virtualPagingSync. ColorMapping must be set before
 * any command is given.
 */
using System;
using System.Text;
using System.Windows.Threading;
using Pelmeto.SXTools.Fonts;

namespace Pelmeto.SXDisplay.SX502
{
    public class SX502CPU : SXDispCPU, IDisposable
    {
        /// <summary>
        /// Seconds between automatic page changes; only the starting interval, since PagingInterval
        /// can replace it.
        /// </summary>
        private const int PAGING_INTERVAL = 3;
        /// <summary>
        /// Milliseconds between re-parses of the current page while it contains $H or $D content.
        /// </summary>
        private const int SX502_MACRO_INTERVAL = 500;
        /// <summary>
        /// Capacity of the per-slot variable arrays; ParseVariableInsert stops writing once the
        /// insert position reaches this value.
        /// </summary>
        private const int MAX_VARIABLES = 256;

        private DispatcherTimer _pagingTimer = new DispatcherTimer();
        private DispatcherTimer _sx502MacroTimer = new DispatcherTimer();
        /// <summary>
        /// Stays -1 until PagingInterval is set; on a virtual display the getter then returns -1
        /// and AddVirtualDisplay starts the thread-pool timer with Timeout.Infinite, so no
        /// automatic paging happens.
        /// </summary>
        private int _virtualPagingTimerPeriodSec = -1;
        /// <summary>
        /// Serializes parser state between the dispatcher thread and the thread-pool virtual paging
        /// timer.
        /// </summary>
        private object _virtualPagingSync = new object();

        /// <summary>
        /// Raw command as given; _textCommand holds the macro-expanded text that is actually
        /// parsed, and _pageTextCommand a self-contained command for just the page on screen.
        /// </summary>
        private string _command = "";
        private string _textCommand = "";
        private string _pageTextCommand = "";
        /// <summary>
        /// _curFormat tracks the format while parsing; _pageFormat is the format in effect where
        /// the current page starts, restored by UpdatePage.
        /// </summary>
        private CharFormat _curFormat = new CharFormat();
        private CharFormat _pageFormat = new CharFormat();

        /// <summary>
        /// Variable characters by slot; a slot's color index of -1 or view state None means the
        /// character takes the surrounding text format.
        /// </summary>
        private string _variablesContent = String.Empty;
        private int[] _variableColorIndex = new int[MAX_VARIABLES];
        private ViewState[] _variableViewState = new ViewState[MAX_VARIABLES];

        private ICustomMacros _customMacros = null;

        /// <summary>
        /// Command position where the cursor is drawn; set to -1 once drawn so it appears once per
        /// parse, and restored from _origCursorPos at each ParseCommand.
        /// </summary>
        private int _cursorPos = -1;
        private int _origCursorPos = -1;
        private SX502Cursor _sx502cursor = new SX502Cursor();

        /// <summary>
        /// Where the next page starts in _textCommand; it moves forward only when a parse stops
        /// because the display is full.
        /// </summary>
        private int _textCommandPos;
        /// <summary>
        /// Command and variable offsets where the page currently shown starts, used by UpdatePage
        /// to redraw it.
        /// </summary>
        private int _pageCmdPos;
        private int _pageVarPos;
        /// <summary>
        /// Next variable slot written by $VE; set with $VP and advanced one per inserted character.
        /// </summary>
        private int _variableSetPos;
        private int _variableDisplayPos;
        private bool _autoPaging;
        private bool _pagingEnabled;
        /// <summary>
        /// Set when the parsed page contained $H or $D, so the macro timer keeps refreshing it.
        /// </summary>
        private bool _sx502Macro;
        /// <summary>
        /// _paging records whether the last parse ran out of room; _pagingEnabled copies it only
        /// after the first page of a new command has been drawn.
        /// </summary>
        private bool _paging;
        /// <summary>
        /// True when the last parse reached the end of _textCommand, so the next Page wraps to the
        /// start.
        /// </summary>
        private bool _lastPage;
        /// <summary>
        /// Working cursor flag: SetTextCommand copies EnableCursor into it, while AutoPaging,
        /// Page(true) and a negative PageToPosition clear it.
        /// </summary>
        private bool _enableCursor;

        #region events
        private EventHandler UpdateCustomMacrosEvent;

        public event EventHandler UpdateCustomMacros
        {
            add { UpdateCustomMacrosEvent += value; }
            remove { UpdateCustomMacrosEvent -= value; }
        }
        #endregion

        /// <summary>
        /// Both timers start at once and share OnTimer, which tells them apart by sender.
        /// </summary>
        public SX502CPU(SX502FontDisposer fontDisposer) : base(fontDisposer)
        {
            _pagingTimer.Interval = TimeSpan.FromSeconds(PAGING_INTERVAL);
            _pagingTimer.Tick += OnTimer;
            _pagingTimer.Start();

            _sx502MacroTimer.Interval = TimeSpan.FromMilliseconds(SX502_MACRO_INTERVAL);
            _sx502MacroTimer.Tick += OnTimer;
            _sx502MacroTimer.Start();
        }

        ~SX502CPU()
        {
        }

        #region Virtual display
        /// <summary>
        /// Created only on the first switch to a virtual display; it fires on a thread-pool thread
        /// rather than the dispatcher.
        /// </summary>
        private System.Threading.Timer _virtualPagingTimer = null;

        /// <summary>
        /// The first call stops the dispatcher paging timer and creates the thread-pool one; each
        /// call then reschedules it from PagingInterval, for example 5 seconds gives a 5000 ms due
        /// time and period, and a negative interval gives Timeout.Infinite.
        /// </summary>
        public override void AddVirtualDisplay(int pixelHeight, int pixelWidth, SXDispMode displayMode)
        {
            if (!IsVirtualDisplay)
            {
                // stop physical paging timer and create virtual one
                _pagingTimer.Stop();
                _virtualPagingTimer = new System.Threading.Timer(OnVirtualPagingTimer);
            }
            base.AddVirtualDisplay(pixelHeight, pixelWidth, displayMode);
            // start (new) virtual paging timer
            int periodMs = (PagingInterval < 0) ? System.Threading.Timeout.Infinite : PagingInterval * 1000;
            _virtualPagingTimer.Change(periodMs, periodMs);
        }
        #endregion

        #region Properties
        public ISX502ColorMapping ColorMapping { get; set; }

        public ICustomMacros CustomMacros
        {
            get { return _customMacros; }
            // Moves the MacroChanged subscription from the old object to the new one, so only the
            // current macros trigger re-parsing, and hands the same object to the cursor helper
            // for position mapping.
            set
            {
                if (_customMacros != null)
                {
                    _customMacros.MacroChanged -= CustomMacroChangedHandler;
                }
                _customMacros = value;
                if (_customMacros != null)
                {
                    _customMacros.MacroChanged += CustomMacroChangedHandler;
                }
                _sx502cursor.CustomMacros = _customMacros;
            }
        }

        public string Command
        {
            get { return _command; }
            set { SetCommand(value); }
        }

        public string TextCommand
        {
            get { return _textCommand; }
        }

        public string PageTextCommand
        {
            get { return _pageTextCommand; }
        }

        public int PagingInterval
        {
            // Reads the dispatcher interval on a physical display and the stored period on a
            // virtual one.
            get
            {
                return (!IsVirtualDisplay ? (int)_pagingTimer.Interval.TotalSeconds : _virtualPagingTimerPeriodSec);
            }
            // Negative values are ignored; both stored periods are updated, and on a virtual
            // display the thread-pool timer is rescheduled at once with the new period as due
            // time.
            set
            {
                if (!IsVirtualDisplay)
                {
                    if (value < 0)
                        return;
                    _pagingTimer.Interval = TimeSpan.FromSeconds(value);
                    _virtualPagingTimerPeriodSec = value;
                }
                else
                {
                    if (value < 0)
                        return;
                    _virtualPagingTimerPeriodSec = value;
                    _pagingTimer.Interval = TimeSpan.FromSeconds(value);
                    _virtualPagingTimer.Change(_virtualPagingTimerPeriodSec * 1000, _virtualPagingTimerPeriodSec * 1000);
                }
            }
        }

        public bool AutoPaging
        {
            get { return _autoPaging; }
            // Turning auto paging on also clears the working cursor flag; turning it off does not
            // restore it.
            set
            {
                _autoPaging = value;
                if (_autoPaging)
                {
                    _enableCursor = false;
                }
            }
        }

        public bool EnableCursor { get; set; }

        /// <summary>
        /// True when the current command did not fit on one page; it stays false while
        /// SetTextCommand draws the first page, so timer ticks cannot page during it.
        /// </summary>
        public bool Paging
        {
            get { return _pagingEnabled; }
        }

        public bool MacroAtCommand
        {
            get { return (_customMacros != null) && _customMacros.IsMacroIncluded(_command); }
        }

        public string Variables
        {
            get { return _variablesContent; }
        }

        /// <summary>
        /// Variable content from the slot where the current page starts; empty when that offset is
        /// at or past the end.
        /// </summary>
        public string PageVariables
        {
            get
            {
                if (_variablesContent.Length > _pageVarPos)
                    return _variablesContent.Substring(_pageVarPos);
                else
                    return "";
            }
        }
        #endregion

        #region Timer
        private void OnTimer(object sender, EventArgs args)
        {
            if (sender == _pagingTimer)
            {
                // The timer is stopped while Page runs and restarted afterwards, so the next tick
                // counts from the end of the page change.
                if (_autoPaging && _pagingEnabled)
                {
                    _pagingTimer.Stop();
                    Page(true);
                    _pagingTimer.Start();
                }
            }
            else if (sender == _sx502MacroTimer)
            {
                // The macro timer only re-parses when the current page holds time or date content.
                if (_sx502Macro)
                {
                    UpdatePage();
                }
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread; Page takes _virtualPagingSync before touching parser
        /// state.
        /// </summary>
        private void OnVirtualPagingTimer(Object state)
        {
            try
            {
                if (_autoPaging && _pagingEnabled)
                {
                    Page(true);
                }
            }
            catch (Exception appException)
            {
                throw appException;
            }
        }
        #endregion

        #region Command parser
        /// <summary>
        /// $VE and $VP commands only change variable content and redraw the current page, leaving
        /// _command as it was; any other string becomes the new command and is macro-expanded
        /// before parsing.
        /// </summary>
        private void SetCommand(string command)
        {
            if (ColorMapping == null)
            {
                throw new ArgumentNullException("ColorMapping");
            }
            lock (_virtualPagingSync)
            {
                if (SetVariableCommand(command))
                {
                    UpdatePage();
                    return;
                }

                _command = command;
                if (_customMacros != null)
                {
                    command = _customMacros.Parse(_command);
                }

                SetTextCommand(command);
            }
        }

        /// <summary>
        /// Resets format, variables, page offsets, line buffer and scrolling, then parses and draws
        /// the first page; variable content set before a new text command is cleared here.
        /// </summary>
        private void SetTextCommand(string command)
        {
            InitFormatParams();
            ResetVariables();

            _textCommand = command;
            _pageCmdPos = _pageVarPos = 0;
            _sx502Macro = false;
            _paging = false;
            _enableCursor = EnableCursor;
            _pagingEnabled = false;

            ResetLineBuffer();
            ResetScrolling();

            ParseCommand(_pageCmdPos, _pageVarPos);

            Update();
            // Written only after the first page is drawn, so Paging reflects whether more pages
            // exist.
            _pagingEnabled = _paging;
        }

        /// <summary>
        /// Takes the first three characters as a code; an empty code means not a variable command.
        /// "$VE" inserts the rest as variable text and clears all variables if it fails to parse;
        /// "$VP" sets the insert slot, and a non-numeric value is ignored but still counts as
        /// handled. For example "$VP5" then "$VEab" puts 'a' in slot 5 and 'b' in slot 6, padding
        /// slots 0 to 4 with spaces if the content was shorter.
        /// </summary>
        private bool SetVariableCommand(string command)
        {
            string varCommand = SX502Cmd.GetCommand(ref command, 0, 3);
            if (varCommand.Length == 0)
                return false;
            if (varCommand == "$VE")
            {
                string varCmd = command.Substring(3, command.Length - 3);
                if (ParseVariableInsert(varCmd) == false)
                {
                    ResetVariables();
                }
            }
            else if (varCommand == "$VP")
            {
                string varPos = command.Substring(3, command.Length - 3);
                int position;
                if (Int32.TryParse(varPos, out position))
                {
                    _variableSetPos = position;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks _textCommand from startPos, writing characters and bar graphs until the text ends
        /// or a write fails because the display is full. On a full display it records where the
        /// next page resumes; either way it rebuilds _pageTextCommand as a format prefix plus the
        /// slice of command text consumed.
        /// </summary>
        private void ParseCommand(int startPos, int variablePosition)
        {
            if (startPos < 0)
                throw new ArgumentOutOfRangeException("startPos");
            
            bool end = false;
            string command, com;
            _textCommandPos = startPos;
            _variableDisplayPos = variablePosition;

            // Restoring the original position lets every re-parse of a page draw the cursor again.
            _cursorPos = _origCursorPos;

            // The prefix reproduces font, color, flash and scroll at the page start, so
            // _pageTextCommand can stand alone; it throws if the color index is negative.
            _pageTextCommand = ToSX502Cmd(_curFormat.Font);
            _pageTextCommand += ToSX502Cmd(_curFormat.ViewState, _curFormat.ColorIndex);

            int varPos = variablePosition;
            int pos = startPos;
            while (pos < _textCommand.Length && !end)
            {
                command = _textCommand.Substring(pos, 1);
                if (command != "$")
                {
                    // If the character does not fit, pos is not advanced, so it becomes the first
                    // character of the next page.
                    end = !SetString(command, pos, _curFormat, true);
                    if (!end)
                        pos++;
                }
                else
                {
                    com = SX502Cmd.GetCommand(ref _textCommand, pos, 2);
                    if (com == "$C")
                    {
                        // A line break ends scrolling for following text; a full-height font takes
                        // two lines, and parsing stops as soon as no further line is available.
                        _curFormat.ViewState = RemoveViewState(_curFormat.ViewState, ViewState.Scroll);
                        end = end || !NextLine();
                        if (!end)
                            if(IsFullHightFont(_curFormat.Font))
                                end = end || !NextLine();
                        pos += 2;
                    }
                    else if (com == "$Y")
                    {
                        _curFormat.ViewState = AddViewState(_curFormat.ViewState, ViewState.Scroll);
                        pos += 2;
                    }
                    else if (com == "$G")
                    {
                        int columns;
                        int len;
                        // The code's length is consumed even when parsing fails; if the graph does
                        // not fit and text follows, pos is moved back so the whole graph starts
                        // the next page.
                        if (SX502Cmd.ParseBarGraph(ref _textCommand, pos, out columns, out len))
                        {
                            end = !SetBarGraph(columns, pos, _curFormat);
                        }
                        pos += len;
                        if (end && pos < _textCommand.Length)
                            pos -= len;
                    }
                    else if (com == "$$")
                    {
                        // "$$" writes a literal dollar sign.
                        end = !SetString("$", pos, _curFormat, true);
                        pos += com.Length;
                    }
                    else if (com == "$M")
                    {
                        SXFonts font;
                        int len;
                        if (SX502Cmd.ParseFont(ref _textCommand, pos, out font, out len))
                        {
                            _curFormat.Font = font;
                        }
                        pos += len;
                    }
                    else if (com == "$A")
                    {
                        int colorIndex;
                        int len;
                        // A plain color also clears inverse display.
                        if (SX502Cmd.ParseColor(ref _textCommand, pos, ColorMapping, out colorIndex, out len))
                        {
                            _curFormat.ColorIndex = colorIndex;
                            _curFormat.ViewState = RemoveViewState(_curFormat.ViewState, ViewState.Invers);
                        }
                        pos += len;
                    }
                    else if (com == "$I")
                    {
                        int inversColorIndex;
                        int len;
                        if (SX502Cmd.ParseInversColor(ref _textCommand, pos, ColorMapping, out inversColorIndex, out len))
                        {
                            _curFormat.ColorIndex = inversColorIndex;
                            _curFormat.ViewState = AddViewState(_curFormat.ViewState, ViewState.Invers);
                        }
                        pos += len;
                    }
                    else if (com == "$F")
                    {
                        bool flash;
                        int len;
                        if (SX502Cmd.ParseFlash(ref _textCommand, pos, out flash, out len))
                        {
                            if (flash)
                            {
                                _curFormat.ViewState = AddViewState(_curFormat.ViewState, ViewState.Flash);
                            }
                            else
                            {
                                _curFormat.ViewState = RemoveViewState(_curFormat.ViewState, ViewState.Flash);
                            }
                        }
                        pos += len;
                    }
                    else if (com == "$V")
                    {
                        int len;
                        // Each $V shows one variable character, using the slot's own color and
                        // view state where set. A missing slot shows a space. If it does not fit,
                        // pos is moved back by len and then forward again, leaving it at the $V,
                        // and varPos is not advanced, so the same variable starts the next page.
                        if (SX502Cmd.ParseVariable(ref _textCommand, pos, out len))
                        {
                            var format = new CharFormat();
                            format.Font = _curFormat.Font;
                            format.ColorIndex = (_variableColorIndex[varPos] < 0) ? _curFormat.ColorIndex : _variableColorIndex[varPos];
                            format.ViewState = (_variableViewState[varPos] == ViewState.None) ? _curFormat.ViewState : _variableViewState[varPos];
                            string ch = ((_variablesContent.Length > varPos) ? _variablesContent.Substring(varPos, 1) : " ");
                            end = !SetString(ch, pos, format, true);
                            if (!end)
                                varPos++;
                            else
                                pos -= len;
                        }
                        pos += len;
                    }
                    else if (com == "$H")
                    {
                        string time;
                        int len;
                        // Marks the page for the macro timer, and writes without line breaking;
                        // the SetString result is ignored, so time text never ends a page.
                        if (SX502Cmd.ParseTime(ref _textCommand, pos, out time, out len))
                        {
                            _sx502Macro = true;
                            SetString(time, pos, _curFormat, false);
                        }
                        pos += len;
                    }
                    else if (com == "$D")
                    {
                        string date;
                        int len;
                        if (SX502Cmd.ParseDate(ref _textCommand, pos, out date, out len))
                        {
                            _sx502Macro = true;
                            SetString(date, pos, _curFormat, false);
                        }
                        pos += len;
                    }
                    else
                    {
                        // Unknown code: only the '$' is skipped, and the following character is
                        // parsed as plain text.
                        ++pos;
                    }
                }
            }
            // When the page did not fill, the resume positions keep the start values set at the
            // top, and _lastPage makes the next Page wrap.
            if (end)
            {
                _textCommandPos = pos;
                _variableDisplayPos = varPos;
            }
            _paging = end;
            _lastPage = (pos >= _textCommand.Length);
            _pageTextCommand += _textCommand.Substring(startPos, pos - startPos);
            // A trailing line break is dropped from the page command, for example "AB$C" becomes
            // "AB".
            if (_pageTextCommand.LastIndexOf("$C") == _pageTextCommand.Length - 2)
            {
                _pageTextCommand = _pageTextCommand.Substring(0, _pageTextCommand.Length - 2);
            }
            
        }

        private bool ParseVariableInsert(string command)
        {
            ViewState viewState = ViewState.None;
            // -1 means the inserted characters take the display's current color.
            int colorIndex=-1;
            StringBuilder sb = new StringBuilder(_variablesContent);
            int pos = 0;
            while (pos < command.Length)
            {
                if (_variableSetPos >= MAX_VARIABLES)
                    break;
                string ch = command.Substring(pos, 1);
                if (ch != "$")
                {
                    while (sb.Length <= _variableSetPos)
                    {
                        sb.Append(" ");
                    }
                    sb[_variableSetPos] = ch.ToCharArray()[0];
                    _variableViewState[_variableSetPos] = viewState;
                    _variableColorIndex[_variableSetPos] = colorIndex;
                    _variableSetPos++;
                    pos++;
                }
                else
                {
                    string com = SX502Cmd.GetCommand(ref command, pos, 2);
                    if (com == "$A")
                    {
                        int len;
                        if (SX502Cmd.ParseColor(ref command, pos, ColorMapping, out colorIndex, out len))
                        {
                            viewState = RemoveViewState(viewState, ViewState.Invers);
                        }
                        else
                            return false;
                        pos += len;
                    }
                    else if (com == "$I")
                    {
                        int len;
                        if (SX502Cmd.ParseInversColor(ref command, pos, ColorMapping, out colorIndex, out len))
                        {
                            viewState = AddViewState(viewState, ViewState.Invers);
                        }
                        else
                            return false;
                        pos += len;
                    }
                    else if (com == "$F")
                    {
                        bool flash;
                        int len;
                        if (SX502Cmd.ParseFlash(ref command, pos, out flash, out len))
                        {
                            if (flash)
                            {
                                viewState = AddViewState(viewState, ViewState.Flash);
                            }
                            else
                            {
                                viewState = RemoveViewState(viewState, ViewState.Flash);
                            }
                        }
                        else
                            return false;
                        pos += len;
                    }
                    else
                        return false;
                }
            }
            _variablesContent = sb.ToString();
            return true;
        }

        /// <summary>
        /// Encodes content through the font's code page and writes it byte by byte. A font without
        /// a character set draws nothing and reports success. The cursor goes on the first byte
        /// once cmdPos + 1 reaches _cursorPos; for example _cursorPos 4 and cmdPos 3 gives 4 &gt;=
        /// 4. It is drawn flashing with the Cursor state, and a space is also inverted. Returns
        /// false as soon as SetCharacter refuses a byte.
        /// </summary>
        private bool SetString(string content, int cmdPos, CharFormat charFormat, bool lineBreak)
        {
            SX502CharacterSet charSet = GetCharacterSet(charFormat.Font);
            if(charSet == null)
                return true;

            byte[] bytes = EncodingPelmeto(content.ToCharArray(), charSet.CodePage);
            bool setCursor = false;
            // CharFormat is a struct, so these assignments are independent copies and changing
            // them leaves charFormat untouched.
            CharFormat cursorFormat = charFormat;
            cursorFormat.ViewState = charFormat.ViewState | ViewState.Flash | ViewState.Cursor;
            CharFormat modFormat = charFormat;
            
            for (int i = 0; i < bytes.Length; i++)
            {
                if ((cmdPos + 1) >= _cursorPos && _cursorPos >= 0 && _enableCursor)
                {
                     // set cursor on string
                    _cursorPos = -1;
                    setCursor = true;
                }
                if (setCursor)
                {
                    modFormat = cursorFormat;
                    modFormat.ViewState = ((bytes[i] == 0x20) ? cursorFormat.ViewState | ViewState.Invers : cursorFormat.ViewState);
                }
                if (!SetCharacter(bytes[i], modFormat.ColorIndex, modFormat.Font, modFormat.ViewState, lineBreak))
                    return false;
                if (setCursor)
                {
                    setCursor = false;
                    modFormat = charFormat;
                }
            }
            return true;
        }

        /// <summary>
        /// When the cursor falls on the graph, its first column is drawn in cursor format and the
        /// rest normally. Both SetBarGraph calls run even if the first fails, because the call
        /// comes before &amp;&amp; retSet; the result is false if either fails.
        /// </summary>
        private bool SetBarGraph(int columns, int cmdPos, CharFormat charFormat)
        {
            bool retSet = true;
            CharFormat cursorFormat = charFormat;
            cursorFormat.ViewState = charFormat.ViewState | ViewState.Flash | ViewState.Cursor;
            
            if ((cmdPos + 1) >= _cursorPos && _cursorPos >= 0 && _enableCursor)
            {
                // set cursor on bar column
                _cursorPos = -1;
                retSet = (SetBarGraph(1, cursorFormat.ColorIndex, cursorFormat.Font, cursorFormat.ViewState) && retSet);
                columns--;
            }

            retSet = (SetBarGraph(columns, charFormat.ColorIndex, charFormat.Font, charFormat.ViewState) && retSet);
            return retSet;
        }

        /// <summary>
        /// A code page of -1 uses SXEncoding. Any other is looked up through System.Text.Encoding,
        /// and if that throws, every character becomes '*', keeping one byte per character.
        /// </summary>
        private byte[] EncodingPelmeto(char[] chars, int codePage)
        {
            byte[] bytes;
            if (codePage == -1)
            {
                bytes = SXEncoding.GetBytes(chars);
            }
            else
            {
                try
                {
                    bytes = System.Text.Encoding.GetEncoding(codePage).GetBytes(chars);
                }
                catch (Exception)
                {
                    bytes = new byte[chars.Length];
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        bytes[i] = (byte)'*';
                    }
                }
            }
            return bytes;
        }

        /// <summary>
        /// Decides whether $C advances two lines; fonts not listed throw NotImplementedException.
        /// </summary>
        private bool IsFullHightFont(SXFonts font)
        {
            switch (font)
            {
                case SXFonts.Acala7:
                case SXFonts.Acala7Ex:
                case SXFonts.UserHalfHight:
                    return false;

                case SXFonts.Acala14C:
                case SXFonts.Acala14Ex:
                case SXFonts.Acala16:
                case SXFonts.Acala16C:
                case SXFonts.Acala16Ex:
                case SXFonts.UserFullHight:
                    return true;
                default:
                    throw new NotImplementedException("SXFonts");
            }
        }
        #endregion

        #region Compose viewState
        private ViewState AddViewState(ViewState state, ViewState addState)
        {
            state |= addState;
            return state;
        }

        private ViewState RemoveViewState(ViewState state, ViewState removeState)
        {
            state &= ~removeState;
            return state;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Default format is red, Acala7 and no view states; it also becomes the format at the
        /// start of the page.
        /// </summary>
        private void InitFormatParams()
        {
            _curFormat.ColorIndex = ColorMapping.Red;
            _curFormat.Font = SXFonts.Acala7;
            _curFormat.ViewState = ViewState.None;
            _pageFormat = _curFormat;
        }

        private void ResetVariables()
        {
            if (_variablesContent.Length > 0)
            {
                // Remove(0) drops every character, leaving an empty string.
                _variablesContent = _variablesContent.Remove(0);
            }
            _variableSetPos = 0;
            _variableDisplayPos = 0;
            for (int i = 0; i < MAX_VARIABLES; i++)
            {
                _variableColorIndex[i] = -1;
                _variableViewState[i] = ViewState.None;
            }
        }

        /// <summary>
        /// Re-draws the current page from its saved offsets and starting format, picking up new
        /// variable, macro or time content; scrolling is not reset here.
        /// </summary>
        private void UpdatePage()
        {
            lock (_virtualPagingSync)
            {
                ResetLineBuffer();
                _curFormat = _pageFormat;

                ParseCommand(_pageCmdPos, _pageVarPos);
                Update();
            }
        }

        /// <summary>
        /// Advances one page, wrapping to the start after the last. The end of the previous parse
        /// becomes the new page start, and its format carries over. With updateDisplay false,
        /// PageToPosition steps through pages without drawing, raising the macro event or clearing
        /// the cursor flag.
        /// </summary>
        private void Page(bool updateDisplay)
        {
            lock (_virtualPagingSync)
            {
                if (_lastPage)
                {
                    RestartPaging();
                }
                ResetLineBuffer();
                ResetScrolling();
                if (updateDisplay) _enableCursor = false;

                _pageCmdPos = _textCommandPos;
                _pageVarPos = _variableDisplayPos;
                _pageFormat = _curFormat;
                ParseCommand(_textCommandPos, _variableDisplayPos);
                if (updateDisplay)
                {
                    Update();
                    if (_customMacros != null)
                    {
                        if (_customMacros.IsMacroIncluded(_command))
                            OnUpdateCustomMacros();
                    }
                }
            }
        }

        /// <summary>
        /// Rewinds all offsets to the start with the default format and re-expands macros, so
        /// content changed since the last expansion is used on the next pass.
        /// </summary>
        private void RestartPaging()
        {
            _lastPage = false;
            InitFormatParams();

            _textCommandPos = _variableDisplayPos = 0;
            _pageCmdPos = _pageVarPos = 0;
            if (_customMacros != null)
            {
                _textCommand = _customMacros.Parse(_command);
            }
        }

        /// <summary>
        /// With calcPos, the cursor helper maps the position in _command to a display position. A
        /// negative result turns the cursor off. Auto paging is turned off, then pages are stepped
        /// silently until the page holding the position is reached. For example, with pages
        /// starting at 0, 20 and 40 and position 25, paging stops with the page at 20 shown.
        /// </summary>
        public void PageToPosition(int cursorPos, bool calcPos)
        {
            if (_command == null)
                return;
            if (calcPos)
                cursorPos = _sx502cursor.GetDispCursorPos(_command, cursorPos);

            if (cursorPos < 0)
            {
                _enableCursor = false;
            }
            else
            {
                _enableCursor = true;
                _origCursorPos = cursorPos;
            }
            
            _autoPaging = false;

            RestartPaging();

            // Stops after the last page even if the position lies beyond the text.
            while (cursorPos >= _textCommandPos)
            {
                if (_lastPage)
                    break;
                Page(false);
            }
            Update();
        }

        /// <summary>
        /// On a single page, macros are always re-expanded, and the page is redrawn and the event
        /// raised only when the command uses a macro. When paging, a changed content length leaves
        /// _textCommand as it is, so the new text appears only when RestartPaging re-expands at
        /// wrap-around. An unchanged length re-parses the current page against the new text from
        /// its saved offsets.
        /// </summary>
        private void CustomMacroChangedHandler(object sender, EventArgs e)
        {
            lock (_virtualPagingSync)
            {
                if (!Paging)
                {
                    _textCommand = _customMacros.Parse(_command);
                    if (_customMacros.IsMacroIncluded(_command))
                    {
                        UpdatePage();
                        OnUpdateCustomMacros();
                    }
                }
                else
                {
                    if (!_customMacros.IsMacroIncluded(_command))
                        return;
                    if (!_customMacros.ContentLengthChanged)
                    {
                        string command = _customMacros.Parse(_command);
                        _textCommand = command;
                        UpdatePage();
                        OnUpdateCustomMacros();
                    }
                }
            }
        }

        private void OnUpdateCustomMacros()
        {
            if (null != UpdateCustomMacrosEvent)
            {
                UpdateCustomMacrosEvent(this, EventArgs.Empty);
            }
        }
        #endregion

        #region ToString
        /// <summary>
        /// Emits the $M code for the font so the page command starts with the right font; unknown
        /// fonts add nothing.
        /// </summary>
        private string ToSX502Cmd(SXFonts font)
        {
            switch (font)
            {
                case SXFonts.Acala7:
                    return "$M1";
                case SXFonts.Acala7Ex:
                    return "$M2";
                case SXFonts.Acala14C:
                    return "$M3";
                case SXFonts.Acala14Ex:
                    return "$M4";
                case SXFonts.Acala16:
                    return "$M8";
                case SXFonts.Acala16C:
                    return "$M7";
                case SXFonts.Acala16Ex:
                    return "$M9";
                case SXFonts.UserHalfHight:
                    return "$M5";
                case SXFonts.UserFullHight:
                    return "$M6";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Colors other than the three mapped ones add no color code; flash and scroll are written
        /// only when set, so a page command relies on them being off by default.
        /// </summary>
        private string ToSX502Cmd(ViewState viewState, int colorIndex)
        {
            if (colorIndex < 0)
                throw new ArgumentOutOfRangeException("inversColorIndex");
            string stringCmd = "";
            if ((viewState & ViewState.Flash) != 0)
            {
                stringCmd += "$F1";
            }
            if ((viewState & ViewState.Invers) != 0)
            {
                if (colorIndex == ColorMapping.Red)
                {
                    stringCmd += "$I0";
                }
                else if (colorIndex == ColorMapping.Green)
                {
                    stringCmd += "$I1";
                }
                else if (colorIndex == ColorMapping.Orange)
                {
                    stringCmd += "$I2";
                }
            }
            else
            {
                if (colorIndex == ColorMapping.Red)
                {
                    stringCmd += "$A0";
                }
                else if (colorIndex == ColorMapping.Green)
                {
                    stringCmd += "$A1";
                }
                else if (colorIndex == ColorMapping.Orange)
                {
                    stringCmd += "$A2";
                }
            }

            if ((viewState & ViewState.Scroll) != 0)
            {
                stringCmd += "$Y";
            }
            return stringCmd;
        }
        #endregion

        #region IDisposable
        private bool _disposed = false;

        /// <summary>
        /// A value type, so assigning one format to another takes a snapshot; this is how
        /// _pageFormat freezes the format at a page start.
        /// </summary>
        private struct CharFormat
        {
            public ViewState ViewState { get; set; }
            public SXFonts Font { get; set; }
            public int ColorIndex { get; set; }
        }

        /// <summary>
        /// Stops both dispatcher timers and disposes the thread-pool timer; _disposed keeps the
        /// inner cleanup from running twice.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _pagingTimer.Stop();
                    _sx502MacroTimer.Stop();

                    if (_virtualPagingTimer != null)
                    {
                        _virtualPagingTimer.Dispose();
                        _virtualPagingTimer = null;
                    }
                    _disposed = true;
                }
            }
        }
        #endregion
    }
}

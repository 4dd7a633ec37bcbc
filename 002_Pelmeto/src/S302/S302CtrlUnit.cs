/*
 * Drives a numeric display (INumDisplay) from a short text command. Each character, optionally
 * followed by a dot, becomes one digit rendered through the INumCharGenerator. '$A' and '$F'
 * prefixes switch the color and the flashing of the digits that follow. Setting Command reparses
 * the whole string from digit 0, writes the digits and their colons, and collects the flashing
 * digits. A DispatcherTimer then toggles those digits and, when FlashColon is on, the colons. The
 * display and character generator must be set before a non-empty command is parsed, and a test
 * mode suspends parsing to cycle the generator's test patterns on a second timer.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;

namespace Pelmeto.S302
{
	public class S302CtrlUnit : INumCtrlUnit, System.IDisposable
		{
		//--- Private Constants ------------------------
		private const	double FLASH_TIMER_INTERVAL	= 1;					// s
		/// <summary>
		/// Starts a command; the next character selects its kind, and an unknown letter is consumed
		/// together with the '$'.
		/// </summary>
		private const	char   CMD					= '$';
		/// <summary>
		/// '$A' followed by '0', '1' or '2' selects red, green or yellow for every following digit
		/// until another color command; any other character after '$A' is kept and parsed as data.
		/// </summary>
		private const	char   CMD_COLOR			= 'A';
		private const	char   CMD_COLOR_RED		= '0';
		private const	char   CMD_COLOR_GREEN		= '1';
		private const	char   CMD_COLOR_YELLOW		= '2';
		/// <summary>
		/// '$F1' makes the following digits flash and '$F0' makes them steady; a different
		/// character after '$F' is parsed as data.
		/// </summary>
		private const	char   CMD_FLASH			= 'F';
		private const	char   CMD_FLASH_ON			= '1';
		private const	char   CMD_FLASH_OFF		= '0';
		/// <summary>
		/// A dot joins the character just before it so both go to one digit; a dot with no held
		/// character becomes a digit of its own.
		/// </summary>
		private const	char   CMD_DOT				= '.';
		//--- Private member variables ------------------
		private string	         _command			= string.Empty;
		/// <summary>
		/// Set only through NumDisplay and NumCharGenerator; several members return early on a null
		/// display, but SetDigit throws unless both are set.
		/// </summary>
		private INumDisplay      _display;
		private INumCharGenerator _charGenerator;
		private	bool	         _flashColon;
		DispatcherTimer          _flashTimer;
		/// <summary>
		/// Indices of digits the flash timer toggles; rebuilt on every parse and kept free of
		/// duplicates by AddToFlashingDigits.
		/// </summary>
		private	List<int>        _flashingDigits	 = new List<int>();
		/// <summary>
		/// Raised by Dispose so StartStopFlashTimer can no longer start the flash timer.
		/// </summary>
		private	bool	         _disableTimer;

		/// <summary>
		/// While true, Command stores its value without parsing it.
		/// </summary>
		private	bool	   _testMode;
		DispatcherTimer _testModeTimer;
		/// <summary>
		/// Index of the test pattern written on the next test-timer tick.
		/// </summary>
		private	int		   _testPatternIndex;

		private	bool	   _disposed;		

		private	TimeSpan   _flashInterval;

		//-----------------------------------------------
		//--- Public properties -------------------------
		//-----------------------------------------------
		public Brush RedColor { get; set; }
		public Brush GreenColor { get; set; }
		public Brush YellowColor { get; set; }
		public TimeSpan FlashInterval
			{
			get 
				{
				return _flashInterval;
				}
			set
				{
				_flashInterval = value;
				// Written straight through to _flashTimer, which must therefore exist before this
				// setter first runs.
				_flashTimer.Interval = _flashInterval;
				}
			}
		//-----------------------------------------------
		public bool SyncFlashColon { get; set; }
		//-----------------------------------------------
		//--- Constructor/Destructor-------------------
		//-----------------------------------------------
		public S302CtrlUnit()
			{
			SyncFlashColon = false;
			RedColor = new SolidColorBrush(Color.FromRgb(255, 0, 0));
			GreenColor  = new SolidColorBrush(Color.FromRgb(  0, 255, 0));
			YellowColor = new SolidColorBrush(Color.FromRgb(255, 200, 0));
			// The timer is created before FlashInterval is assigned because that setter writes to
			// it; it is not started here, StartStopFlashTimer starts it once something flashes.
			_flashTimer = new DispatcherTimer();
			_flashTimer.Tick += new EventHandler(FlashTimer_Tick);
			FlashInterval = TimeSpan.FromSeconds(FLASH_TIMER_INTERVAL);
			}
		~S302CtrlUnit()
			{
			}
		//-------------------------------------------------
		//--- Public Methods ------------------------------
		//-------------------------------------------------
		//-------------------------------------------------
		//--- Public properties ---------------------------
		//-------------------------------------------------
		public string Command
			{
			get
				{
				return _command;
				}
			set
				{
				// A null value keeps the previous command, but that command is still reparsed and
				// redrawn.
				if (value != null)
					_command = value;
				// In test mode the value is only stored; StopTestMode does not reparse it, so it
				// is drawn only once Command is set again.
				if (!_testMode)
					ParseCmd();
				}
			}
		//-----------------------------------------------
		public bool FlashColon
			{
			get
				{
				return _flashColon;
				}
			set	
				{
				// Without a display the request is ignored and the old value stays.
				if (_display == null)
					return;
				// A display without colons can never flash them, so the flag is forced false.
				if (_display.ColonCount > 0)
					_flashColon = value;
				else
					_flashColon = false;
				// Turning colon flashing off leaves every colon lit instead of in whatever phase
				// the timer last left it.
				if (_flashColon == false)
					SwitchColonsOnOff(true);
				StartStopFlashTimer();
				}
			}
		//-----------------------------------------------
		public INumDisplay NumDisplay
			{
			set	
				{
				if (value == null)
					throw new ArgumentNullException("NumDisplay");
				_display = value;
				}
			}
		//-----------------------------------------------
		public INumCharGenerator NumCharGenerator
			{
			set	
				{
				if (value == null)
					throw new ArgumentNullException("NumCharGenerator");
				_charGenerator = value;
				}
			}
		//-------------------------------------------------
		//--- Destroy -------------------------------------
		//-------------------------------------------------
		public void Dispose()
			{
			Dispose(true);
			}
		//-------------------------------------------------
		private void Dispose(bool disposing)
			{
			// Later calls do nothing. _disableTimer is raised before the timers stop so that a
			// parse after Dispose cannot restart the flash timer.
			if (_disposed == false)
				{
				if (disposing)
					{
					_disableTimer = true;
					_flashTimer.Stop();
					if (_testModeTimer != null)
						_testModeTimer.Stop();
					_disposed = true;
					}
				}
			}
		//-------------------------------------------------
		//--- Private Methodes ----------------------------
		//-------------------------------------------------
		//-------------------------------------------------
		private void SwitchColonsOnOff(bool on)
			{
			if (_display == null)
				return;
			// Every colon gets the same state.
			for (int i = 0; i < _display.ColonCount; i++)
				_display.EnableColon(i, on);
			}
		//-------------------------------------------------
		private void SwitchDigitsOnOff(bool on)
			{
			if (_display == null)
				return;
			// Touches only digits in _flashingDigits, so steady digits stay lit.
			for (int i = 0; i < _flashingDigits.Count; i++)
				_display.EnableDigit(_flashingDigits[i], on);
			}
		//-------------------------------------------------
		//--- process command -----------------------------
		//-------------------------------------------------
		private enum CMD_STATE { DATA, CMD, COLOR, GET_COLOR, FLASH, GET_FLASH, WAIT_DOT };
		/// <summary>
		/// DEFAULT uses the display's own DefaultColor.
		/// </summary>
		private enum DIGIT_COLOR { DEFAULT, RED, GREEN, YELLOW };
		//-------------------------------------------------
		private void ParseCmd()
			{
			// Walks the command once, left to right, writing digits in turn from index 0; color
			// and flash restart as default and steady on each parse and stay in force until
			// changed. Example '$A01$F12.': '$A0' sets red, '1' is held, '$' writes digit 0 = "1"
			// red steady, '$F1' turns flashing on, '2' is held, '.' joins it and writes digit 1 =
			// "2." red flashing. Digits after the last one written are left as they were.
			int					digitIndex		= 0;
			// Cleared before parsing so only digits written in this pass flash.
			_flashingDigits.Clear();
			CMD_STATE			state			= CMD_STATE.DATA;
			DIGIT_COLOR			color			= DIGIT_COLOR.DEFAULT;
			bool				flash			= false;
			string				data			= string.Empty;
			for (int i = 0; i < _command.Length; i++)
				{
				char c = _command[i];
				switch (state)
					{
					//--------------------
					case CMD_STATE.DATA:
						if (c == CMD)			// start command mode
							state = CMD_STATE.CMD;
						else if (c == CMD_DOT)	// got dot
							{
							SetDigit(ref digitIndex, new string(c, 1), color, flash);
							state = CMD_STATE.DATA;
							}
						else					// got char
							{
							// Held back until the next character shows whether a dot belongs to
							// it.
							data = new string(c, 1);
							state = CMD_STATE.WAIT_DOT;
							}
						break;
					//--------------------
					case CMD_STATE.WAIT_DOT:
						if (c == CMD_DOT)		// char + dot
							{
							data += new string(c, 1);
							SetDigit(ref digitIndex, data, color, flash);
							state = CMD_STATE.DATA;
							}
						else if (c == CMD)		// next char coming
							{
							// Writes the held character without a dot, then enters command mode
							// with the '$' consumed.
							SetDigit(ref digitIndex, data, color, flash);
							state = CMD_STATE.CMD;
							}
						else					// just char
							{
							SetDigit(ref digitIndex, data, color, flash);
							// Steps back so this character is read again in DATA and becomes the
							// next held character.
							i--;
							state = CMD_STATE.DATA;
							}
						break;
					//--------------------
					case CMD_STATE.CMD:
						// Only 'A' and 'F' are commands; any other letter is swallowed together
						// with its '$'.
						if (c == CMD_COLOR)
							state = CMD_STATE.GET_COLOR;
						else if (c == CMD_FLASH)
							state = CMD_STATE.GET_FLASH;
						else
							state = CMD_STATE.DATA;
						break;
					//--------------------
					case CMD_STATE.GET_COLOR:
						// An unrecognised argument is not consumed: i-- makes DATA read it again
						// as display text.
						if (c == CMD_COLOR_RED)
							color = DIGIT_COLOR.RED;
						else if (c == CMD_COLOR_GREEN)
							color = DIGIT_COLOR.GREEN;
						else if (c == CMD_COLOR_YELLOW)
							color = DIGIT_COLOR.YELLOW;
						else
							i--;
						state = CMD_STATE.DATA;
						break;
					//--------------------
					case CMD_STATE.GET_FLASH:
						// Same argument rule as for colors: anything but '1' or '0' is reparsed as
						// data.
						if (c == CMD_FLASH_ON)
							flash = true;
						else if (c == CMD_FLASH_OFF)
							flash = false;
						else
							i--;
						state = CMD_STATE.DATA;
						break;
					}
				}
			//--- trailing digit ----------------
			if (state == CMD_STATE.WAIT_DOT)
				SetDigit(ref digitIndex, data, color, flash);
			// Runs after all digits are written so the timer state matches the rebuilt
			// _flashingDigits.
			StartStopFlashTimer();
			}
		//-------------------------------------------------
		private void SetDigit(ref int digitIndex, string data, DIGIT_COLOR color, bool flash)
			{
			// Writes one digit and advances digitIndex by one. It throws if the display, its
			// DefaultColor, any of the three colors or the character generator is null, even for a
			// digit that would then be skipped.
			if (_display == null ||
				_display.DefaultColor == null ||
				RedColor == null ||
				GreenColor == null ||
				YellowColor == null ||
				_charGenerator == null)
				throw new ArgumentNullException();
			if (digitIndex < 0)
				throw new ArgumentOutOfRangeException("digitIndex");
			// Digits past the display's end are dropped without advancing digitIndex, so every
			// later character in the command is dropped too.
			if (digitIndex >= _display.DigitCount)
				return;
			// The color picked here is used for both the digit and its colon.
			Brush digYellowColor = null;
			if (color == DIGIT_COLOR.DEFAULT)
				digYellowColor = _display.DefaultColor;
			else if (color == DIGIT_COLOR.RED)
				digYellowColor = RedColor;
			else if (color == DIGIT_COLOR.GREEN)
				digYellowColor = GreenColor;
			else if (color == DIGIT_COLOR.YELLOW)
				digYellowColor = YellowColor;
			_display.DigitValue(digitIndex, _charGenerator.ToDigitValue(data), digYellowColor);
			// A steady digit is switched on at once; a flashing one keeps its current on/off phase
			// and is toggled by the timer.
			if (flash == false)
				_display.EnableDigit(digitIndex, true);
			// A colon belongs to a digit when its ColonPosition equals that digit's index.
			int colon = GetColon(digitIndex);
			if (colon >= 0)
				{
				_display.ColonColor(colon, digYellowColor);
				// With SyncFlashColon, each write of this digit inverts the colon, so repeated
				// commands blink it; otherwise the colon is lit unless colon flashing controls it.
				if (SyncFlashColon == true)
					_display.EnableColon(colon, !_display.IsColonEnabled(colon));
				else if (_flashColon == false)
					_display.EnableColon(colon, true);
				}
			if (flash == true)
				AddToFlashingDigits(digitIndex);
			else
				RemoveFromFlashingDigits(digitIndex);
			digitIndex++;
			}
		//-------------------------------------------------
		private void AddToFlashingDigits(int digitIndex)
			{
			if (_flashingDigits.Contains(digitIndex) == false)
				_flashingDigits.Add(digitIndex);
			}
		//-------------------------------------------------
		private void RemoveFromFlashingDigits(int digitIndex)
			{
			_flashingDigits.Remove(digitIndex);
			}
		//-------------------------------------------------
		private int GetColon(int digitIndex)
			{
			// Returns the first colon whose position equals digitIndex, or -1 when none does or
			// there is no display.
			if (_display == null)
				return -1;
			for (int i = 0; i < _display.ColonCount; i++)
				{
				if (_display.ColonPosition(i) == digitIndex)
					return i;
				}
			return -1;
			}
		//-------------------------------------------------
		//--- flash handling ------------------------------
		//-------------------------------------------------
		void FlashTimer_Tick(object sender, System.EventArgs e)
			{
			// All colons are toggled together from the state of colon 0. With FlashColon on, the
			// flashing digits take the colon's new state so both blink in phase; otherwise they
			// all take the inverse of the first flashing digit's state, which keeps them in step.
			if (_display == null)
				return;
			bool colon = false;
			if (FlashColon == true && _display.ColonCount > 0)
				{
				colon = !_display.IsColonEnabled(0);
				SwitchColonsOnOff(colon);
				}
			if (_display.DigitCount > 0 && _flashingDigits.Count > 0)
				{
				bool state;
				if (FlashColon == true)
					state = colon;
				else
					state = !_display.IsDigitEnabled(_flashingDigits[0]);
				SwitchDigitsOnOff(state);
				}
			}
		//-------------------------------------------------
		private void StartStopFlashTimer()
			{
			// Keeps the timer running only while colons or at least one digit flash; after Dispose
			// it does nothing.
			if (_disableTimer)
				return;
			if (_flashColon == true || _flashingDigits.Count > 0)
				{
				if (_flashTimer.IsEnabled == false)
					_flashTimer.Start();
				}
			else
				{
				if (_flashTimer.IsEnabled == true)
					_flashTimer.Stop();
				}
			}
		//-------------------------------------------------
		//--- test mode -----------------------------------
		//-------------------------------------------------
		public void StartTestMode(TimeSpan timerInterval)
			{
			// _testMode is set first so Command changes stop being parsed. Parsing a single space
			// writes a blank to digit 0 and empties the flashing set. With no test patterns the
			// method returns with test mode still on but no timer running.
			_testMode = true;
			_testPatternIndex = 0;
			_command = " ";
			ParseCmd();
			if (_charGenerator.TestPatternCount == 0)
				return;
			// The timer and its handler are created once and reused on later starts, so the
			// handler is attached only once.
			if (_testModeTimer == null)
				{
				_testModeTimer = new DispatcherTimer();
				_testModeTimer.Tick += new System.EventHandler(_testModeTimer_Tick);
				}
			_testModeTimer.Interval = timerInterval;
			_testModeTimer.Start();
			}
		//-------------------------------------------------
		public void StopTestMode()
			{
			// Blanks every digit and colon rather than restoring the last command.
			if (_testModeTimer != null)
				_testModeTimer.Stop();
			ClearDisplay();
			_testMode = false;
			}
		//-------------------------------------------------
		private void _testModeTimer_Tick(object sender, System.EventArgs e)
			{
			// Every digit shows the same pattern in the default color, and every colon is inverted
			// on its own each tick.
			for (int i = 0; i < _display.DigitCount; i++)
				{
				_display.DigitValue(i, _charGenerator.TestPattern(_testPatternIndex), _display.DefaultColor);
				_display.EnableDigit(i, true);
				}
			for (int i = 0; i < _display.ColonCount; i++)
				{
				_display.ColonColor(i, _display.DefaultColor);
				_display.EnableColon(i, !_display.IsColonEnabled(i));
				}
			// Wraps the index: with 3 patterns it runs 0, 1, 2, 0.
			_testPatternIndex = (++_testPatternIndex < _charGenerator.TestPatternCount) ? _testPatternIndex : 0;
			}
		//-------------------------------------------------
		private void ClearDisplay()
			{
			// Only disables digits and colons; their values and colors are not reset.
			for (int i = 0; i < _display.DigitCount; i++)
				_display.EnableDigit(i, false);
			for (int i = 0; i < _display.ColonCount; i++)
				_display.EnableColon(i, false);
			}
		//-------------------------------------------------
		}
	}

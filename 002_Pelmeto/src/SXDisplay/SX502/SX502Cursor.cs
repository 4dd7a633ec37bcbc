/*
 * Maps an editing cursor position in a raw SX502 command string to a position in that string after
 * custom macros are expanded, moved out of any '$' control sequence it lands in. GetDispCursorPos
 * records the command and every macro occurrence, pushes a cursor inside a macro to its end, and
 * subtracts the length change of each macro before it. It then expands the macros through
 * ICustomMacros.Parse and passes the result to CalcDispCursorPos. That method tests format
 * commands, macro commands, '$' sequences and bargraphs in that order and snaps the cursor to the
 * matching command. The helpers read fields set by GetDispCursorPos, so it must run first.
 */
using System;
using System.Collections.Generic;

namespace Pelmeto.SXDisplay.SX502
	{
	//--- Res Classes ---------------------------------
	internal class SX502Cursor
		{
		/// <summary>
		/// Hit-test result: leftCmdPos is the '$' index and rightCmdPos is one past the command's
		/// last character. afterCmd is true when the cursor sits exactly at rightCmdPos. Both
		/// positions are -1 when nothing matched.
		/// </summary>
		public struct PosInfo
			{
			public bool		afterCmd;
			public int		leftCmdPos;
			public int		rightCmdPos;
			}
		//-------------------------------------------------
		//--- private member variables --------------------
		//-------------------------------------------------
		private	string				_command;
		/// <summary>
		/// Holds the text after macro expansion; it equals _command when no macros are set.
		/// </summary>
		private	string				_sx502Command;
		private	int					_cursorPos;
		/// <summary>
		/// One list per macro index, holding each start index of that macro in _command; allocated
		/// when CustomMacros is assigned.
		/// </summary>
		private List<int>[ ]		_macroPositions;
		private ICustomMacros		_customMacros;
		//--------------------------------------------
		// Public Properties
		//--------------------------------------------
		public ICustomMacros CustomMacros
			{
			get
				{
				return _customMacros;
				}
			set
				{
				// A non-null value sizes the position lists to its MacroCount at that moment; null
				// leaves the old lists, which the helpers skip because they test CustomMacros
				// first.
				_customMacros = value;
				if (_customMacros != null)
					InitMacroPositions();
				}
			}
		//--------------------------------------------
		// Constructor
		//--------------------------------------------
		public SX502Cursor()
			{
			}
		//--------------------------------------------
		// Public Methods
		//--------------------------------------------
		//-------------------------------------------------
		// GetDispCursorPos
		//-------------------------------------------------
		public int GetDispCursorPos(string command, int cursorPos)
			{
			if (command == null)
				throw new ArgumentNullException("command");
			// Positions past the end are clamped to the end, and a negative position is returned
			// unchanged as a hidden cursor.
			if (cursorPos > command.Length)
				cursorPos = command.Length;
			if (cursorPos < 0)
				return cursorPos;		//-1 if cursor not shown
			_command = command;
			_sx502Command = command;
			_cursorPos = cursorPos;
			// Example with a 4-character macro command at index 2 whose content is 1 character:
			// cursor 8 lies after it, so the difference 3 gives 5. Cursor 4 lies inside it, so it
			// is first moved to the macro's end 6 and then becomes 3.
			int sx502cursorPos = _cursorPos;
			// Must run before the two macro queries below, which read the positions it records.
			FindCustomMacros();
			bool afterMacro;
			int leftMacroPos;
			int rightMacroPos;
			//--- set cursor position -----------------
			if (CursorPosInMacro(sx502cursorPos, out afterMacro, out leftMacroPos, out rightMacroPos) && (afterMacro == false))
				sx502cursorPos = rightMacroPos;
			//--- calculate difference, parse sx commands ---
			sx502cursorPos -= GetCustomMacroDiff(sx502cursorPos);
			// Expansion comes after the cursor arithmetic because the recorded macro positions
			// refer to the unexpanded text.
			if (CustomMacros != null)
				_sx502Command = CustomMacros.Parse(_command);
			//--- calculate cursor position ----------
			return CalcDispCursorPos(sx502cursorPos);
			}
		//-------------------------------------------------
		// CalcDispCursorPos
		//-------------------------------------------------
		public int CalcDispCursorPos(int cursorPos)
			{
			// Requires _sx502Command from an earlier GetDispCursorPos call. Inside or right after
			// a format command, the cursor moves to its '$' and is tested again, so a run of
			// adjacent format commands is passed over whole. With two 3-character format commands
			// at 0 and 3, cursor 6 moves to 3 and then to 0. Inside a macro command, '$' sequence
			// or bargraph, it lands one past the '$'.
			if (cursorPos > _sx502Command.Length || cursorPos < 0)
				throw new ArgumentOutOfRangeException("cursorPos");
			int dispCursorPos = cursorPos;
			//--- cursor in sx502 command? ---
			SX502Cursor.PosInfo pos;
			if (CursorPosInCommand(dispCursorPos, _sx502Command, SX502Cmd.formatCmds, out pos))
				{
				dispCursorPos	= pos.leftCmdPos;
				//--- check for more controls in this command
				dispCursorPos	= CalcDispCursorPos(dispCursorPos);
				}
			else if (CursorPosInCommand(dispCursorPos, _sx502Command, SX502Cmd.macroCmds, out pos))
				dispCursorPos	= pos.leftCmdPos + 1;
			else if (CursorPosInDollarCmd(dispCursorPos, _sx502Command, out pos))
				dispCursorPos	= pos.leftCmdPos + 1;
			else if (CursorPosInBargraph(dispCursorPos, _sx502Command, out pos))
				dispCursorPos	= pos.leftCmdPos + 1;
			return dispCursorPos;
			}
		//-------------------------------------------------
		// CursorPosInCommand
		//-------------------------------------------------
		public static bool CursorPosInCommand(int cursorPos, string text, string[] commands, out SX502Cursor.PosInfo posInfo)
			{
			// Finds the nearest '$' strictly before the cursor, then returns the first listed
			// command that starts there and ends at or past the cursor. For a command "$C1" at
			// index 2, cursor 4 gives left 2, right 5 and afterCmd false; cursor 5 gives afterCmd
			// true; cursor 6 matches nothing.
			if (text == null)
				throw new ArgumentNullException("text");
			if (commands == null)
				throw new ArgumentNullException("commands");
			if (cursorPos > text.Length || cursorPos < 0)
				throw new ArgumentOutOfRangeException("cursorPos");
			//--- find next command or dollar ---
			int dollarPos	= text.LastIndexOf("$", cursorPos);
			// A '$' at the cursor itself lies after the cursor, so the search restarts one
			// character earlier.
			if (dollarPos == cursorPos)
				dollarPos	= cursorPos -1 >= 0 ? text.LastIndexOf("$", cursorPos - 1) : dollarPos;
			//--- is dollar pos in valid range? ---
			if (dollarPos > -1 && dollarPos < cursorPos)
				{
				//--- find matching command ---
				foreach(string cmd in commands)
					{
					// Only that one '$' is examined; a command starting at an earlier '$' is not
					// considered.
					if (cursorPos - cmd.Length <= dollarPos && dollarPos + cmd.Length <= text.Length)
						if (text.Substring(dollarPos, cmd.Length) == cmd)
							{
							posInfo.afterCmd	= cursorPos - cmd.Length == dollarPos;
							posInfo.leftCmdPos	= dollarPos;
							posInfo.rightCmdPos	= dollarPos + cmd.Length;
							return true;
							}
					}
				}
			posInfo.afterCmd	= false;
			posInfo.leftCmdPos	= -1;
			posInfo.rightCmdPos	= -1;
			return false;
			}
		//-------------------------------------------------
		// CursorPosInBargraph
		//-------------------------------------------------
		private bool CursorPosInBargraph(int cursorPos, string text, out SX502Cursor.PosInfo posInfo)
			{
			if (text == null)
				throw new ArgumentNullException("text");
			if (cursorPos > text.Length || cursorPos < 0)
				throw new ArgumentOutOfRangeException("cursorPos");
			//--- find next command or dollar ---
			int dollarPos	= text.LastIndexOf("$", cursorPos);
			if (dollarPos == cursorPos)
				dollarPos	= cursorPos -1 >= 0 ? text.LastIndexOf("$", cursorPos -1) : dollarPos;
			//--- is dollar pos in valid range? ---
			const	string cmd	= "G";
			// A bargraph is handled as a 6-character block, '$', 'G' and four more characters,
			// which must all fit in the text; IsValidBargraph decides whether the block is well
			// formed.
			int length = "$".Length + cmd.Length + 4;
			if (dollarPos > -1 && dollarPos < cursorPos)
				if (cursorPos - length <= dollarPos && dollarPos + length <= text.Length)
					{
					//--- find matching command ---
					if (IsValidBargraph(text, dollarPos))
						{
						posInfo.afterCmd	= cursorPos - length == dollarPos;
						posInfo.leftCmdPos	= dollarPos;
						posInfo.rightCmdPos	= dollarPos + length;
						return true;
						}
					}
			posInfo.afterCmd	= false;
			posInfo.leftCmdPos	= -1;
			posInfo.rightCmdPos	= -1;
			return false;
			}
		//-------------------------------------------------
		// CursorPosInDollarCommand
		//-------------------------------------------------
		private bool CursorPosInDollarCmd(int cursorPos, string text, out SX502Cursor.PosInfo posInfo)
			{
			if (text == null)
				throw new ArgumentNullException("text");
			if (cursorPos > text.Length || cursorPos < 0)
				throw new ArgumentOutOfRangeException("cursorPos");
			// Covers a cursor next to '$' signs that belong to no recognised command. The number
			// of '$' directly before the one found decides the result, via
			// DollarBeforeDollarCount.
			bool match = false;
			posInfo.afterCmd = false;
			posInfo.leftCmdPos = -1;
			posInfo.rightCmdPos = -1;
			int dollarPos = text.LastIndexOf("$", cursorPos);
			//--- dollar before cursor position? -----
			if (dollarPos == cursorPos - 1)	// dollar before cursor
				{
				// With text "a$$b" and cursor 3, the '$' at 2 has one '$' before it, an odd count,
				// so left is 1 and CalcDispCursorPos returns 2.
				int test	= DollarBeforeDollarCount(text, dollarPos);
				if (test % 2 != 0)	// == odd) dollar is not preceded by another dollar => cursor is wanted in this point
					{
					posInfo.afterCmd	= true;
					posInfo.leftCmdPos	= cursorPos - 2;
					posInfo.rightCmdPos	= cursorPos;
					match = true;
					}
				}
			//--- cursor before dollar ---------------
			else if (dollarPos == cursorPos)	// cursor is on dollar
				{
				// Cursor on a '$': with no '$' before it there is no match; an even nonzero count
				// gives left = cursor - 2. An odd count matches only when no format command, macro
				// command or bargraph starts at this '$', and then left = cursor - 1, so the final
				// position is unchanged.
				int test = DollarBeforeDollarCount(text, dollarPos);
				if (test == 0)		//--- no dollar found ---
					return match;
				else if (test % 2 == 0)	// even) multiple dollars, but show cursor after the second dollar sign
					{
					posInfo.afterCmd	= true;
					posInfo.leftCmdPos	= cursorPos - 2;
					posInfo.rightCmdPos	= cursorPos;
					match = true;
					}
				//--- is there a single dollar, or commands after first dollar? ---
				else
					{
					if (IsValidCommand(text, SX502Cmd.formatCmds, dollarPos))
						match = false;												//--- cmd ok no cursor needed ---
					else if (IsValidCommand(text, SX502Cmd.macroCmds, dollarPos))
						match = false;												// macro cmd no cursor needed ---
					else if (IsValidBargraph(text, dollarPos))
						match = false;												//--- bar ok no cursor needed ---
					else
						{
						posInfo.afterCmd	= false;
						posInfo.leftCmdPos	= cursorPos - 1;
						posInfo.rightCmdPos	= cursorPos;
						match = true;
						}
					}
				}
			return match;
			}
		//-------------------------------------------------
		#region DollarBeforeDollar/DollarBeforeDollarCount
		private bool DollarBeforeDollar(string text, int dollarBefore, int dollarPos)
			{
			if (text == null)
				throw new ArgumentNullException("text");
			if (dollarBefore < 0)
				throw new ArgumentOutOfRangeException("dollarBefore");
			if (dollarPos > text.Length)
				throw new ArgumentOutOfRangeException("dollarPos");
			int characterPos	= dollarPos - 1;
			int dollarCount		= 0;
			while (characterPos >= 0 && dollarCount < dollarBefore + 1)
				{
				int charPos	= text.LastIndexOf('$', characterPos);
				if (charPos < 0 || charPos != characterPos)
					break;
				dollarCount++;
				characterPos	= charPos - 1;
				}
			return dollarCount == dollarBefore;
			}
		//-------------------------------------------------
		private int DollarBeforeDollarCount(string text, int dollarPos)
			{
			// Counts the '$' characters directly before dollarPos and stops at the first other
			// character: in "x$$$" with dollarPos 3 it returns 2.
			if (text == null)
				throw new ArgumentNullException("text");
			if (dollarPos > text.Length)
				throw new ArgumentOutOfRangeException("dollarPos");
			int characterPos	= dollarPos - 1;
			int dollarCount		= 0;
			while (characterPos >= 0)
				{
				int charPos	= text.LastIndexOf('$', characterPos);
				if (charPos < 0 || charPos != characterPos)
					break;
				dollarCount++;
				characterPos	= charPos - 1;
				}
			return dollarCount;
			}
		#endregion
		#region IsValidCommand/IsValidBargraph
		//-------------------------------------------------
		private bool IsValidCommand(string text, string[] commands, int dollarPos)
			{
			// True when any listed command string starts exactly at dollarPos and fits in the
			// text.
			if (text == null)
				throw new ArgumentNullException("text");
			if (commands == null)
				throw new ArgumentNullException("commands");
			if (dollarPos >= text.Length || dollarPos < 0)
				throw new ArgumentOutOfRangeException("dollarPos");
			foreach(string cmd in commands)
				{
				if (dollarPos + cmd.Length <= text.Length)
					if (text.Substring(dollarPos, cmd.Length) == cmd)
						return true;
				}
			return false;
			}
		//-------------------------------------------------
		private bool IsValidBargraph(string text, int dollarPos)
			{
			// Requires the two characters at dollarPos to be "$G" and then takes the result of
			// SX502Cmd.ParseBarGraph; the parsed bar values are discarded.
			if (text == null)
				throw new ArgumentNullException("text");
			if (dollarPos >= text.Length || dollarPos < 0)
				throw new ArgumentOutOfRangeException("dollarPos");
			if (SX502Cmd.GetCommand(ref text, dollarPos, 2) == "$G")
				{
				int topData, botData;
				bool ret = SX502Cmd.ParseBarGraph(ref text, dollarPos, out topData, out botData);
				return ret;
				}
			return false;
			}
		#endregion
		//-------------------------------------------------
		//--- Process and Get custom macros ---------------
		//-------------------------------------------------
		#region Process and Get custom macros
		private void InitMacroPositions()
			{
			_macroPositions = new List<int>[CustomMacros.MacroCount];
			for (int i = 0; i < _macroPositions.Length; i++)
				_macroPositions[i] = new List<int>();
			}
		//-------------------------------------------------
		private void ClearMacroPositions()
			{
			for (int i = 0; i < _macroPositions.Length; i++)
				_macroPositions[i].Clear();
			}
		//-------------------------------------------------
		private void AddMacroPosition(int macroIndex, int macroPosition)
			{
			if (macroPosition < 0)
				throw new ArgumentOutOfRangeException("macroPosition");
			if (macroIndex < 0 || macroIndex >= _macroPositions.Length)
				throw new ArgumentOutOfRangeException("macroIndex");
			_macroPositions[macroIndex].Add(macroPosition);
			}
		//-------------------------------------------------
		private List<int> GetMacroPositions(int macroIndex)
			{
			if (macroIndex < 0 || macroIndex >= _macroPositions.Length)
				throw new ArgumentOutOfRangeException("macroIndex");
			
			return _macroPositions[macroIndex];
			}
		//-------------------------------------------------
		//--- find macro commands -------------------------
		//-------------------------------------------------
		private void FindCustomMacros()
			{
			// Positions are rebuilt only when the command contains macros. Otherwise the old lists
			// stay, but every reader repeats the IsMacroIncluded check and ignores them.
			if (CustomMacros == null)
				return;
			//--- does command include macros ---
			if (!CustomMacros.IsMacroIncluded(_command))
				return;
			ClearMacroPositions();
			//--- get macro positions ---
			int pos = 0;
			for (int i = 0; i < CustomMacros.MacroCount; i++)
				{
				//--- find all occurences of the macro in the command ---
				pos = 0;
				while (pos >= 0)
					{
					pos = _command.IndexOf(CustomMacros.GetCommand(i), pos);
					if (pos != -1)
						{
						AddMacroPosition(i, pos);
						// Advancing by one instead of by the macro length records overlapping
						// occurrences: searching "aa" in "aaa" yields 0 and 1.
						pos++;
						}
					}
				}
			}
		#endregion
		//-------------------------------------------------
		#region Process and Get custom macros
		private int GetCustomMacroDiff(int cursorPos)
			{
			// Sums command length minus content length over each occurrence starting strictly
			// before the cursor. The sum is negative when a content is longer than its command,
			// which moves the cursor right.
			if (cursorPos > _command.Length || cursorPos < 0)
				throw new ArgumentOutOfRangeException("cursorPos");
			int diff = 0;
			if (CustomMacros == null)
				return diff;
			//--- does command include macros ---
			if (!CustomMacros.IsMacroIncluded(_command))
				return diff;
			//--- get diff position ---
			for (int i = 0; i < CustomMacros.MacroCount; i++)
				{
				List<int> pos = GetMacroPositions(i);
				foreach(int j in pos)
					{
					if (j < cursorPos)
						diff += CustomMacros.GetCommand(i).Length - CustomMacros.GetContent(i).Length;
					}
				}
			return diff;
			}
		//-------------------------------------------------
		private bool CursorPosInMacro(int cursorPos, out bool afterMacro, out int leftMacroPos, out int rightMacroPos)
			{
			// Reports the first occurrence, in macro index order, with start < cursor <= end;
			// afterMacro is true at the end itself.
			if (cursorPos > _command.Length || cursorPos < 0)
				throw new ArgumentOutOfRangeException("cursorPos");
			afterMacro = false;
			leftMacroPos = -1;
			rightMacroPos = -1;
			if (CustomMacros == null)
				return false;
			//--- does command include macros ---
			if (!CustomMacros.IsMacroIncluded(_command))
				return false;
			//--- get macro positions ---
			for (int i = 0; i < CustomMacros.MacroCount; i++)
				{
				List<int> pos = GetMacroPositions(i);
				foreach(int j in pos)
					{
					//--- is the cursor in the macro? (don't take the cursor's first position into account)---
					if (cursorPos > j && cursorPos <= j + CustomMacros.GetCommand(i).Length)
						{
						afterMacro		= cursorPos == j + CustomMacros.GetCommand(i).Length;
						leftMacroPos	= j;
						rightMacroPos	= j + CustomMacros.GetCommand(i).Length;
						return true;
						}
					}
				}
			return false;
			}
		#endregion
		//-------------------------------------------------
		}
	}

using System;
using System.Linq;

namespace Pelmeto.SXDisplay.SX502 {
	/// <summary>
	/// SX 502 command structure and handling utilities within the SXEditor.
	/// The SXEditor supports a new macro standard for date and time macros,
	/// that is not understood by the SX502 SX displays. 
	/// </summary>
	public static class SX502Cmd {

		#region KONSTANTEN DEFINITION

		/// <summary>
		/// Command chars: "$".
		/// </summary>
		public const string command = "$";

		/// <summary>
		/// Length of every command without 
		/// parameters: "$X" = 2.
		/// </summary>
		public const int baseCmdLength = 2;

		/// <summary>
		/// Line break command: "$C".
		/// </summary>
		public const string lineBreak = "$C";

		/// <summary>
		/// Scroll command: "$Y".
		/// </summary>
		public const string scroll = "$Y";

		/// <summary>
		/// Bar Graph command: "$G".
		/// Parameter: 4 numbers for the bar graph length.
		/// </summary>
		public const string barGraph = "$G";

		/// <summary>
		/// Dollar command: "$$" shows single dollar sign "$".
		/// </summary>
		public const string dollar = "$$";

		/// <summary>
		/// Parameter length of bar graph command: "$Gxxxx".
		/// </summary>
		public const int barGraphArgLength = 4;

		/// <summary>
		/// Font command base: "$M".
		/// </summary>
		public const string font = "$M";

		/// <summary>
		/// Font command length: "$Mx" = 3.
		/// </summary>
		public const int fontCmdLength = 3;

		/// <summary>
		/// Font Acala 7 command.
		/// </summary>
		public const string Acala7 = "$M1";

		/// <summary>
		/// Font Acala 7 Ex command.
		/// </summary>
		public const string Acala7Ex = "$M2";

		/// <summary>
		/// Font Caecilia 14 command.
		/// </summary>
		public const string Acala14C = "$M3";

		/// <summary>
		/// Font Acala 14 Ex command.
		/// </summary>
		public const string Acala14Ex = "$M4";

		/// <summary>
		/// Font Caecilia 16 command.
		/// </summary>
		public const string Acala16C = "$M7";

		/// <summary>
		/// Font Acala 16 command.
		/// </summary>
		public const string Acala16 = "$M8";

		/// <summary>
		/// Font Acala 16 Ex command.
		/// </summary>
		public const string Acala16Ex = "$M9";

		/// <summary>
		/// Font User Defined Half Hight command.
		/// </summary>
		public const string UserHalfHight = "$M5";

		/// <summary>
		/// Font User Defined Full Hight command.
		/// </summary>
		public const string UserFullHight = "$M6";

		/// <summary>
		/// All font commands.
		/// </summary>
		public static readonly string[] formatCmds = { 
													    lineBreak,
														scroll, 
														Acala7, 
														Acala7Ex, 
														Acala14C, 
														Acala14Ex, 
														Acala16C, 
														Acala16,
														Acala16Ex,
														UserHalfHight,
														UserFullHight,
														colorRed,
														colorGreen,
														colorYellow,
														inversRed,
														inversGreen,
														inversYellow,
														flashOn,
														flashOff
													};

		/// <summary>
		/// Color command base: "$A".
		/// Available colors: Red, Green and Orange/Yellow.
		/// </summary>
		public const string color = "$A";

		/// <summary>
		/// Color command length: "$Ax" = 3.
		/// </summary>
		public const int colorCmdLength = 3;

		/// <summary>
		/// Color red command.
		/// </summary>
		public const string colorRed = "$A0";

		/// <summary>
		/// Color green command.
		/// </summary>
		public const string colorGreen = "$A1";

		/// <summary>
		/// Color orange/yellow command.
		/// </summary>
		public const string colorYellow = "$A2";

		/// <summary>
		/// Color invers command base: "$I".
		/// </summary>
		public const string invers = "$I";

		/// <summary>
		/// Color invers command length: "$Ix" = 3.
		/// </summary>
		public const int inversCmdLength = 3;

		/// <summary>
		/// Color invers command red.
		/// </summary>
		public const string inversRed = "$I0";

		/// <summary>
		/// Color invers command green.
		/// </summary>
		public const string inversGreen = "$I1";
		
		/// <summary>
		/// Color invers command orange/yellow.
		/// </summary>
		public const string inversYellow = "$I2";

		/// <summary>
		/// Falsh command base: "$F".
		/// </summary>
		public const string flash = "$F";

		/// <summary>
		/// Flash command length: "$Fx" = 3.
		/// </summary>
		public const int flashCmdLength = 3;

		/// <summary>
		/// Flash on command.
		/// </summary>
		public const string flashOn = "$F1";

		/// <summary>
		/// Flash off command.
		/// </summary>
		public const string flashOff = "$F0";

		/// <summary>
		/// User defined variable command base: "$V".
		/// </summary>
		public const string var = "$V";

		/// <summary>
		/// Variable command length: "$Vx" = 3
		/// </summary>
		public const int varCmdLength = 3;

		/// <summary>
		/// Variable command: "$VS".
		/// Variable start.
		/// </summary>
		public const string variable = "$VS";

		/// <summary>
		/// Variable insert command: "$VE".
		/// Variable end.
		/// </summary>
		public const string variableInsert = "$VE";

		/// <summary>
		/// Variable position command: "$VP".
		/// </summary>
		public const string variablePosition = "$VP";

		/// <summary>
		/// Date time command base: "$H".
		/// </summary>
		public const string time = "$H";

		/// <summary>
		/// Time command length: "$Hx" = 3.
		/// </summary>
		public const int timeCmdLength = 3;

		/// <summary>
		/// Time of day: "13:45:05".
		/// </summary>
		public const string timeOfDay = "$HA";

		/// <summary>
		/// Hour: "13".
		/// </summary>
		public const string hour = "$HH";

		/// <summary>
		/// Minute: "45".
		/// </summary>
		public const string minute = "$HM";

		/// <summary>
		/// Second: "05";
		/// </summary>
		public const string second = "$HS";

		/// <summary>
		/// Date command base: "$D".
		/// </summary>
		public const string date = "$D";

		/// <summary>
		/// Date command length: "$Dx" = 3.
		/// </summary>
		public const int dateCmdLength = 3;

		/// <summary>
		/// Date "08.07.2008".
		/// </summary>
		public const string dateLong = "$DA";

		/// <summary>
		/// Date "08.07.08".
		/// </summary>
		public const string dateShort = "$DB";

		/// <summary>
		/// Day: "08".
		/// </summary>
		public const string day = "$DD";

		/// <summary>
		/// Month: "07".
		/// </summary>
		public const string month = "$DM";

		/// <summary>
		/// Year: "2008".
		/// </summary>
		public const string yearLong = "$DY";

		/// <summary>
		/// Year: "08"
		/// </summary>
		public const string yearShort = "$DZ";

		/// <summary>
		/// Day of the week: "Mo, Tu, We, Th, Fr, Sa, Su".
		/// </summary>
		public const string weekDay = "$DW";

		/// <summary>
		/// Date and time macros.
		/// These are not supported by the SX502 SX standard,
		/// but integrated into the editor.
		/// Every macro is translated to a simple date or time
		/// entry, when text is downloaded to SX502 SX displays.
		/// </summary>
		public static readonly string[] macroCmds = { variable,
													  timeOfDay,
													  hour,
													  minute,
													  second,
													  dateLong,
													  dateShort,
													  day,
													  month,
													  yearLong,
													  yearShort,
													  weekDay
													};

		/// <summary>
		/// End of simple text:
		/// Must be the last command of every display.
		/// </summary>
		public const string endOfFixText = "$4";

		/// <summary>
		/// Must be the last command in every
		/// file without other text commands.
		/// </summary>
		public const string endOfFixTextFile = "$Z";

		/// <summary>
		/// Replace this command with the content of the 
		/// specified string. Do not edit this command
		/// within the editor.
		/// </summary>
		public const string callFixText = "$T";

		/// <summary>
		/// The brightness command.
		/// </summary>
		public const string setBrightness = "$B";

		/// <summary>
		/// Sets the time of the SX502 SX display.
		/// </summary>
		public const string setTime = "$SH";

		/// <summary>
		/// Sets the date of the SX502 SX display.
		/// </summary>
		public const string setDate = "$SD";

		#endregion

		#region STATIC COMMAND METHODS

		/// <summary>
		/// Returns a command from the given command string
		/// at the given (cmdPos) position with the given
		/// command length.
		/// </summary>
		/// <param name="cmd">The command string containing the command.</param>
		/// <param name="position">The position where the command begins.</param>
		/// <param name="length">The length of the command.</param>
		/// <returns>The command from position with length out of cmd.</returns>
		public static string GetCommand(ref string cmd, int position, int length) {
			if(cmd.Length < position + length)
				return String.Empty;
			return cmd.Substring(position, length);
		}

		/// <summary>
		/// Parses the bar graph command with its parameter from
		/// the given command string and position.
		/// </summary>
		/// <param name="cmd">The text command string.</param>
		/// <param name="cmdPos">The command position within the text string.</param>
		/// <param name="barColumns">The length of the bar graph.</param>
		/// <param name="cmdPosOffset">The length of the complete bar graph command.</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseBarGraph(ref string cmd, int cmdPos, out int barColumns, out int cmdPosOffset) {
			barColumns = 0;
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			//	"$Gxxxx"; x = Numbers
			//	Increment to parameter:
			cmdPos = cmdPos + baseCmdLength;
			cmdPosOffset = baseCmdLength;

			//	Is there a parameter?
			if(cmd.Length < cmdPos + barGraphArgLength) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}

			bool retVal = false;

			//	parameter are numbers:
			string param = cmd.Substring(cmdPos, barGraphArgLength);
			if(Int32.TryParse(param, out barColumns)) {
				retVal = true;
				cmdPosOffset = cmdPosOffset + barGraphArgLength;
				return retVal;
			}

			//	Unknown or invalid parameter:
			//	search next command:
			int charParamCount = 0;

			while(charParamCount < param.Length) {
				if(param[charParamCount] < 0x30
					|| param[charParamCount] > 0x39) {
					break;
				}
				charParamCount++;
			}

			//	Offset + 1 for the next char in string:
			cmdPosOffset = cmdPosOffset + charParamCount + 1;

			return retVal;
		}

		/// <summary>
		/// Returns the font command from the given command string at the given position.
		/// </summary>
		/// <param name="cmd">The command string containing the font command.</param>
		/// <param name="cmdPos">Position of the font command.</param>
		/// <param name="font">The resulting font or if the command was invalid Acala7.</param>
		/// <param name="cmdPosOffset">The resulting command length</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseFont(ref string cmd, int cmdPos, out SXFonts font, out int cmdPosOffset) {
			font = SXFonts.Acala7;
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			//	get font command:
			string cmdString = SX502Cmd.GetCommand(ref cmd, cmdPos, SX502Cmd.fontCmdLength);
			//	could not parse:
			if(cmdString.Length == 0) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}
			//	command length: "$Mx" = 3
			cmdPosOffset = cmdPosOffset + SX502Cmd.fontCmdLength;
			
			bool retVal = true;

			//	find font command:
			if(cmdString == SX502Cmd.Acala7) {
				font = SXFonts.Acala7;	// Default font
			} else if(cmdString == SX502Cmd.Acala7Ex) {
				font = SXFonts.Acala7Ex;
			} else if(cmdString == SX502Cmd.Acala14C) {
				font = SXFonts.Acala14C;
			} else if(cmdString == SX502Cmd.Acala14Ex) {
				font = SXFonts.Acala14Ex;
			} else if(cmdString == SX502Cmd.Acala16) {
				font = SXFonts.Acala16;
			} else if(cmdString == SX502Cmd.Acala16C) {
				font = SXFonts.Acala16C;
			} else if(cmdString == SX502Cmd.Acala16Ex) {
				font = SXFonts.Acala16Ex;
			} else if(cmdString == SX502Cmd.UserHalfHight) {
				font = SXFonts.UserHalfHight;
			} else if(cmdString == SX502Cmd.UserFullHight) {
				font = SXFonts.UserFullHight;
			} else {
				retVal = false;
			}

			return retVal;

		}

		/// <summary>
		/// Returns the color command from the given string.
		/// </summary>
		/// <param name="cmd">The command string containing the color command.</param>
		/// <param name="cmdPos">Position of the color command.</param>
		/// <param name="colorMapping">The color mapping for the current color value (red, green, orange/yellow).</param>
		/// <param name="colorIndex">The resulting color (see ISX502ColorMapping) or -1 if the command was not valid.</param>
		/// <param name="cmdPosOffset">The resulting command length.</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseColor(ref string cmd, int cmdPos, ISX502ColorMapping colorMapping, out int colorIndex, out int cmdPosOffset) {
			if(colorMapping == null)
				throw new ArgumentNullException("colorMapping");

			colorIndex = -1;
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			string cmdString = SX502Cmd.GetCommand(ref cmd, cmdPos, SX502Cmd.colorCmdLength);
			if(cmdString.Length == 0) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}
			cmdPosOffset = cmdPosOffset + SX502Cmd.colorCmdLength;

			bool retVal = true;
			//	find color command:
			if(cmdString == SX502Cmd.colorRed) {
				colorIndex = colorMapping.Red;
			} else if(cmdString == SX502Cmd.colorGreen) {
				colorIndex = colorMapping.Green;
			} else if(cmdString == SX502Cmd.colorYellow) {
				colorIndex = colorMapping.Orange;
			} else {
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Returns the invers color command from the given string.
		/// </summary>
		/// <param name="cmd">The command string containing the command.</param>
		/// <param name="cmdPos">Position of the command.</param>
		/// <param name="colorMapping">The color mapping for the current color value (red, green, yellow/orange).</param>
		/// <param name="colorIndex">The resulting color (see ISX502ColorMapping) or -1 if the command was not valid.</param>
		/// <param name="cmdPosOffset">The resulting command length</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseInversColor(ref string cmd, int cmdPos, ISX502ColorMapping colorMapping, out int colorIndex, out int cmdPosOffset) {
			if(colorMapping == null)
				throw new ArgumentNullException("colorMapping");

			colorIndex = -1;
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			string cmdString = SX502Cmd.GetCommand(ref cmd, cmdPos, SX502Cmd.inversCmdLength);
			if(cmdString.Length == 0) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}
			cmdPosOffset = cmdPosOffset + SX502Cmd.inversCmdLength;

			bool retVal = true;
			//	find invers color command:
			if(cmdString == SX502Cmd.inversRed) {
				colorIndex = colorMapping.Red;
			} else if(cmdString == SX502Cmd.inversGreen) {
				colorIndex = colorMapping.Green;
			} else if(cmdString == SX502Cmd.inversYellow) {
				colorIndex = colorMapping.Orange;
			} else {
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Returns the flash command from the given string.
		/// </summary>
		/// <param name="cmd">The command string.</param>
		/// <param name="cmdPos">Position of the command within the command string.</param>
		/// <param name="flashOn">The resulting flash command.</param>
		/// <param name="cmdPosOffset">The resulting offset in the command sting.</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseFlash(ref string cmd, int cmdPos, out bool flashOn, out int cmdPosOffset) {
			flashOn = false;
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			//	get cmd string
			string cmdString = SX502Cmd.GetCommand(ref cmd, cmdPos, SX502Cmd.flashCmdLength);
			if(cmdString.Length == 0) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}

			cmdPosOffset = cmdPosOffset + SX502Cmd.flashCmdLength;
			
			bool retVal = true;
			
			if(cmdString == SX502Cmd.flashOff) {
				flashOn = false;
			} else if(cmdString == SX502Cmd.flashOn) {
				flashOn = true;
			} else {
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Parses the variable command from the given command string.
		/// The variable text must be replaced with the special content by your application code.
		/// </summary>
		/// <param name="cmd">The command string.</param>
		/// <param name="cmdPos">Position of the command within the command string.</param>
		/// <param name="cmdPosOffset">The resulting offset in the command sting.</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseVariable(ref string cmd, int cmdPos, out int cmdPosOffset) {
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			string cmdString = SX502Cmd.GetCommand(ref cmd, cmdPos, SX502Cmd.varCmdLength);
			if(cmdString.Length == 0) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}
			cmdPosOffset = cmdPosOffset + SX502Cmd.varCmdLength;

			//	find variable command:
			if(cmdString == SX502Cmd.variable) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Parse the time command at cmdPos.
		/// </summary>
		/// <param name="cmd">The corresponding command string.</param>
		/// <param name="cmdPos">The command position in command string.</param>
		/// <param name="content">The resulting time or if the command was invalid string.Empty.</param>
		/// <param name="cmdPosOffset">The resulting command length offset.</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseTime(ref string cmd, int cmdPos, out string content, out int cmdPosOffset) {
			content = String.Empty;
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			string cmdString = SX502Cmd.GetCommand(ref cmd, cmdPos, SX502Cmd.timeCmdLength);
			if(cmdString.Length == 0) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}
			cmdPosOffset = cmdPosOffset + SX502Cmd.timeCmdLength;

			//	find time command:
			bool retVal = true;
			DateTime now = System.DateTime.Now;

			if(cmdString == SX502Cmd.timeOfDay) {
				content = now.ToString("HH:mm:ss");
			} else if(cmdString == SX502Cmd.hour) {
				content = now.ToString("HH");
			} else if(cmdString == SX502Cmd.minute) {
				content = now.ToString("mm");
			} else if(cmdString == SX502Cmd.second) {
				content = now.ToString("ss");
			} else {
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Parse the date command at cmdPos.
		/// </summary>
		/// <param name="cmd">The corresponding command string.</param>
		/// <param name="cmdPos">The command position in command string.</param>
		/// <param name="content">The resulting date or if the command was invalid string.Empty.</param>
		/// <param name="cmdPosOffset">The resulting command length offset.</param>
		/// <returns>Returns true, if the command was parsed successfully - otherwise false.</returns>
		public static bool ParseDate(ref string cmd, int cmdPos, out string content, out int cmdPosOffset) {
			content = String.Empty;
			cmdPosOffset = 0;
			if(cmdPos < 0)
				return false;

			string cmdString = SX502Cmd.GetCommand(ref cmd, cmdPos, SX502Cmd.dateCmdLength);
			if(cmdString.Length == 0) {
				cmdPosOffset = cmdPosOffset + (cmd.Length - cmdPos);
				return false;
			}

			cmdPosOffset = cmdPosOffset + SX502Cmd.dateCmdLength;
			//	find date command:
			bool retVal = true;
			DateTime now = System.DateTime.Now;

			if(cmdString == SX502Cmd.dateLong) {
				content = now.ToString("dd.MM.yyyy");
			} else if(cmdString == SX502Cmd.dateShort) {
				content = now.ToString("dd.MM.yy");
			} else if(cmdString == SX502Cmd.day) {
				content = now.ToString("dd");
			} else if(cmdString == SX502Cmd.month) {
				content = now.ToString("MM");
			} else if(cmdString == SX502Cmd.yearLong) {
				content = now.ToString("yyyy");
			} else if(cmdString == SX502Cmd.yearShort) {
				content = now.ToString("yy");
			} else if(cmdString == SX502Cmd.weekDay) {
				content = now.ToString("dddd").Substring(0, 2);
			} else {
				retVal = false;
			}

			return retVal;
		}

		#endregion

		#region COMMAND HANDLING

		/// <summary>
		/// Get the right command color for the insertion point in command-string.
		/// If the cursor is between a command, then the left command will be 
		/// evaluated.
		/// </summary>
		/// <param name="cmd">SX502 Command string.</param>
		/// <param name="currentPos">Current cursor position.</param>
		/// <returns>The last valid color command for the given position.</returns>
		public static string GetLastColor(string cmd, int currentPos) {
			if(cmd == null)
				throw new ArgumentNullException("cmd");
			if(currentPos >= cmd.Length)
				throw new ArgumentOutOfRangeException("currentPos");

			//	check where is the cursor (between cmd)?
			SX502Cursor.PosInfo posInfo;
			string[] searchCmds = new string[] { SX502Cmd.colorRed,
												 SX502Cmd.colorGreen,
												 SX502Cmd.colorYellow,
												 SX502Cmd.inversRed,
												 SX502Cmd.inversGreen,
												 SX502Cmd.inversYellow
											   };
			if(SX502Cursor.CursorPosInCommand(currentPos, cmd, searchCmds, out posInfo)) {
				//	cursor is between a command:
				currentPos = posInfo.leftCmdPos;
			}

			//	Get last color command in col-string or inv-string to current pos (cursor pos):
			int colInColIndex = cmd.LastIndexOf(SX502Cmd.color, currentPos);
			string lastColString = "";
			while(colInColIndex > -1) {
				string command = SX502Cmd.GetCommand(ref cmd, colInColIndex, SX502Cmd.colorCmdLength);
				if(command == SX502Cmd.colorRed
				   || command == SX502Cmd.colorGreen
				   || command == SX502Cmd.colorYellow) {
					lastColString = command;
					break;
				}
				colInColIndex = cmd.LastIndexOf(SX502Cmd.color, colInColIndex);
			}

			int inverIndex = cmd.LastIndexOf(SX502Cmd.invers, currentPos);
			string lastInvString = "";
			while(inverIndex > -1) {
				string command = SX502Cmd.GetCommand(ref cmd, inverIndex, SX502Cmd.inversCmdLength);
				if(command == SX502Cmd.inversRed
				   || command == SX502Cmd.inversGreen
				   || command == SX502Cmd.inversYellow) {
					lastInvString = command;
					break;
				}
				inverIndex = cmd.LastIndexOf(SX502Cmd.invers, inverIndex);
			}

			if(colInColIndex == inverIndex)
				return SX502Cmd.colorRed;	// Default color
			else if(colInColIndex > inverIndex)
				return lastColString;
			else
				return lastInvString;
		}

		/// <summary>
		/// Get the right font command for the insertion point in command-string.
		/// If the cursor is between a command, then the left command will be 
		/// evaluated.
		/// </summary>
		/// <param name="cmd">SX502 Command string.</param>
		/// <param name="currentPos">Current cursor position.</param>
		/// <returns>The last valid font command for the given position.</returns>
		public static string GetLastFont(string cmd, int currentPos) {
			if(cmd == null)
				throw new ArgumentNullException("cmd");
			if(currentPos >= cmd.Length)
				throw new ArgumentOutOfRangeException("currentPos");

			//	check where is the cursor (between cmd)?
			SX502Cursor.PosInfo posInfo;
			string[] searchCmds = new string[] { SX502Cmd.Acala7,
												 SX502Cmd.Acala7Ex,
												 SX502Cmd.Acala14C,
												 SX502Cmd.Acala14Ex,
												 SX502Cmd.Acala16,
												 SX502Cmd.Acala16C,
												 SX502Cmd.Acala16Ex,
												 SX502Cmd.UserFullHight,
												 SX502Cmd.UserHalfHight
											   };
			if(SX502Cursor.CursorPosInCommand(currentPos, cmd, searchCmds, out posInfo)) {
				//	cursor is between a command:
				currentPos = posInfo.leftCmdPos;
			}


			//	Get last font command in cmd-string to current pos (cursor pos):
			int index = cmd.LastIndexOf(SX502Cmd.font, currentPos);
			string lastFontString = "";
			while(index > -1) {
				string command = SX502Cmd.GetCommand(ref cmd, index, SX502Cmd.fontCmdLength);
				foreach(string searchForCmd in searchCmds) {
					if(command == searchForCmd) {
						lastFontString = command;
						break;
					}
				}
				if(lastFontString != "")
					break;

				index = cmd.LastIndexOf(SX502Cmd.font, index);
			}

			if(lastFontString == "")
				return SX502Cmd.Acala7;	// Default font
			else
				return lastFontString;
		}

		/// <summary>
		/// Removes all color tags.
		/// </summary>
		/// <param name="text">Text containing color tags.</param>
		/// <returns>Plain text without color tags.</returns>
		public static string RemoveColor(string text) {
			string[] removeCmds = new string[] {SX502Cmd.colorRed,
												SX502Cmd.colorGreen,
												SX502Cmd.colorYellow,
												SX502Cmd.inversRed,
												SX502Cmd.inversGreen,
												SX502Cmd.inversYellow
											   };
			return Remove(text, removeCmds);
		}

		/// <summary>
		/// Removes all font tags.
		/// </summary>
		/// <param name="text">Text containing font tags.</param>
		/// <returns>Plain text without font tags.</returns>
		public static string RemoveFont(string text) {
			string[] removeCmds = new string[] {SX502Cmd.Acala7,
												SX502Cmd.Acala7Ex,
												SX502Cmd.Acala14C,
												SX502Cmd.Acala14Ex,
												SX502Cmd.Acala16,
												SX502Cmd.Acala16C,
												SX502Cmd.Acala16Ex,
												SX502Cmd.UserFullHight,
												SX502Cmd.UserHalfHight
											   };
			return Remove(text, removeCmds);
		}

		/// <summary>
		/// Removes the tags from text string.
		/// </summary>
		/// <param name="text">Text containing tags.</param>
		/// <returns>Plain text without tags.</returns>
		private static string Remove(string text, string[] remove) {
			foreach(string removeTag in remove) {
				text = text.Replace(removeTag, "");
			}
			return text;
		}

		#endregion

	}	// SX502Cmd
}	// namespace

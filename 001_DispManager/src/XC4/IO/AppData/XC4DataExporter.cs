/*
 * Writes XC4 parameters, XC4 errors or plain strings to a text file, and each method sets its own
 * line layout. Each method replaces any file already at the path. All three throw
 * ArgumentNullException for a null path or list before touching the disk. A failed write returns
 * false instead of throwing. An empty list still leaves an empty file behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using XC4.CmdInterface;
using XC4.IO.Evaluation;

namespace XC4.IO.AppData
{
	// This class offers static methods to store XC4 data to file.
	internal static class XC4DataExporter
	{
		//=========================================================================
		//  Public members
		//=========================================================================
		
		// Store XC4 parameters to file
		public static bool StoreXC4Params(string filePath, List<XC4Parameter> paramList)
		{
			if(filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}

			if(paramList == null)
			{
				throw new ArgumentNullException("paramList");
			}

			try
			{
				// FileMode.Create truncates an existing file, and FileShare.None keeps other
				// handles out until the writer is disposed.
				using(FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					using(StreamWriter sw = new StreamWriter(fs, Encoding.ASCII))
					{
						foreach(XC4Parameter param in paramList)
						{
							// Each line is the name, five spaces, then the value; ASCII encoding
							// writes any non-ASCII character as '?'.
							sw.WriteLine(param.Name + "     " + param.Value);
						}
					}
				}
			}
			catch(Exception)
			{
				return false;
			}

			return true;
		}

		// Store XC4 errors to file
		public static bool StoreXC4Error(string filePath, List<XC4Error> errList)
		{
			if(errList == null)
			{
				throw new ArgumentNullException("errList");
			}

			if(filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}

			StringBuilder buf = new StringBuilder();
			// Each error adds three CRLF-ended lines (command, message, blank), so two errors give
			// six lines.
			foreach(XC4Error err in errList)
			{
				buf.Append(err.Cmd);
				buf.Append("\r\n");
				buf.Append(err.ErrMsg);
				buf.Append("\r\n");
				buf.Append("\r\n");
			}

			try
			{
				File.WriteAllText(filePath, buf.ToString());
			}
			catch(Exception)
			{
				return false;
			}

			return true;
		}

		// Store string list to file
		public static bool StoreStringList(string filePath, List<string> list)
		{
			if(list == null)
			{
				throw new ArgumentNullException("list");
			}

			if(filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}

			StringBuilder buf = new StringBuilder();
			// Every string gets a trailing CRLF, including the last one.
			foreach(string str in list)
			{
				buf.Append(str);
				buf.Append("\r\n");
			}

			try
			{
				File.WriteAllText(filePath, buf.ToString());
			}
			catch(Exception)
			{
				return false;
			}

			return true;
		}
	}
}

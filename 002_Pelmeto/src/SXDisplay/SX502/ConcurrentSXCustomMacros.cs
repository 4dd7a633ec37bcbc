/*
 * Expands macros in text by replacing each macro's command string with its current content, using
 * a macro array that a subclass fills. Parse, Update and GetContent share one lock, so an
 * expansion never runs while a content is being swapped. Callers change contents with Update and
 * then call UpdateComplete, which raises MacroChanged and clears the flag that records whether any
 * content changed length.
 */
namespace Pelmeto.SXDisplay.SX502
{
	using System;

	public abstract class ConcurrentSXCustomMacros : ICustomMacros
	{
		protected CustMacro[] _macros;
		protected char _startChar;
		protected char _endChar;
		protected object _syncMacro = new object();

		public string Parse(string command)
		{
			lock (this._syncMacro)
			{
				if (command == null)
				{
					throw new ArgumentNullException("command");
				}

				for (int i = 0; i < _macros.Length; i++)
				{
					// Replacements run in array order on the growing result, so if macro 0's
					// content contains macro 1's command, that text is expanded again by macro 1.
					command = command.Replace(_macros[i].Command, _macros[i].Content);
				}
				return command;
			}
		}

		public bool IsMacroIncluded(string command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			for (int i = 0; i < _macros.Length; i++)
			{
				// Returns true as soon as any macro's command appears anywhere in the text.
				if (command.IndexOf(_macros[i].Command) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		private bool _contentLengthChanged = false;
		public void Update(int macroIndex, string newContent)
		{
			lock (this._syncMacro)
			{
				if (macroIndex < 0 || macroIndex >= _macros.Length)
				{
					throw new ArgumentOutOfRangeException("macroIndex");
				}

				// Replacing "12" with "123" sets the flag, while an equal-length swap leaves it
				// unchanged; once set it stays true until UpdateComplete clears it.
				if (newContent.Length != _macros[macroIndex].Content.Length)
				{
					_contentLengthChanged = true;
				}
				_macros[macroIndex].Content = newContent;
			}
		}

		public string GetCommand(int macroIndex)
		{
			if (macroIndex < 0 || macroIndex >= _macros.Length)
			{
				throw new ArgumentOutOfRangeException("macroIndex");
			}
			return _macros[macroIndex].Command;
		}

		public string GetContent(int macroIndex)
		{
			lock (this._syncMacro)
			{
				if (macroIndex < 0 || macroIndex >= _macros.Length)
				{
					throw new ArgumentOutOfRangeException("macroIndex");
				}
				return _macros[macroIndex].Content;
			}
		}


		public bool ContentLengthChanged
		{
			get { return _contentLengthChanged; }
		}

		public int MacroCount
		{
			get { return _macros.Length; }
		}

		public char StartChar
		{
			get { return _startChar; }
		}

		public char EndChar
		{
			get { return _endChar; }
		}

		public void UpdateComplete()
		{
			var macroChangedHandler = MacroChanged;
			if (macroChangedHandler != null)
			{
				macroChangedHandler(this, null);
				// The flag is cleared only when a handler is subscribed; with no subscribers it
				// stays set.
				_contentLengthChanged = false;
			}
		}

		public event EventHandler MacroChanged;
	}
}

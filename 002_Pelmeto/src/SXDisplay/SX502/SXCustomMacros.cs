/*
 * Base for device-specific custom macros. Derived classes fill _macros, _startChar and _endChar,
 * and this class does the work on text. Parse replaces every macro command in a string by its
 * content. IsMacroIncluded tells whether any command occurs. Update changes one macro's content
 * and notes whether its length changed. Callers make their Update calls and then call
 * UpdateComplete, which raises MacroChanged and clears that length flag.
 */
using System;

namespace Pelmeto.SXDisplay.SX502
{
    /// <summary>
    /// SX502 custom macros.
    /// </summary>
    public abstract class SXCustomMacros : ICustomMacros
    {
        /// <summary>
        /// Stays true across Update calls until UpdateComplete runs with at least one listener
        /// attached.
        /// </summary>
        private Boolean _contentLengthChanged = false;

        #region Property

        /// <summary>
        /// Macros
        /// </summary>
        protected CustMacro[] _macros;

        /// <summary>
        /// Start char when searching a custom macro
        /// </summary>
        protected char _startChar;

        /// <summary>
        /// End char when searching a custom macro
        /// </summary>
        protected char _endChar;

        #endregion

        #region ICustomMacros implementation


        public string Parse(String command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Replacements run in array order, so if macro 0 expands to text that contains macro
            // 1's command, that command is expanded as well.
            for (int i = 0; i < _macros.Length; i++)
            {
                command = command.Replace(_macros[i].Command, _macros[i].Content);
            }

            return command;
        }


        public bool IsMacroIncluded(String command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            for (int i = 0; i < _macros.Length; i++)
            {
                // Returns as soon as any command is found anywhere in the text.
                if (command.IndexOf(_macros[i].Command) >= 0)
                {
                    return true;
                }
            }
            return false;
        }


        public void Update(int macroIndex, string newContent)
        {
            if (macroIndex < 0 || macroIndex >= _macros.Length)
            {
                throw new ArgumentOutOfRangeException("macroIndex");
            }
            // Only a change of length sets the flag. Same-length content, such as "ab" replaced by
            // "cd", leaves the flag as it was.
            if (newContent.Length != _macros[macroIndex].Content.Length)
            {
                _contentLengthChanged = true;
            }
            _macros[macroIndex].Content = newContent;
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
            if (macroIndex < 0 || macroIndex >= _macros.Length)
            {
                throw new ArgumentOutOfRangeException("macroIndex");
            }
            return _macros[macroIndex].Content;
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

        /// <summary>Event to inform for custom macro updates.
        /// </summary>
        public event EventHandler MacroChanged;

        /// <summary>
        /// Informs the listeners about completed macro updates.
        /// </summary>
        public void UpdateComplete()
        {
            // The handler is copied to a local, so a handler removed between the check and the
            // call cannot leave a null to invoke.
            EventHandler macroChanged = MacroChanged;
            if (macroChanged != null)
            {
                macroChanged(this, null);
                // With no subscriber the flag is kept, so a later UpdateComplete that has a
                // listener still reports the length change.
                _contentLengthChanged = false;
            }
        }

        #endregion

    }
}

/*
 * Indexed macros, each with a command and content, delimited by StartChar and EndChar. Parse and
 * IsMacroIncluded work on command strings, Update edits content, and MacroChanged reports changes.
 */
using System;

namespace Pelmeto.SXDisplay.SX502
{
    public interface ICustomMacros
    {
        string Parse(string command);
        bool IsMacroIncluded(string command);
        void Update(int macroIndex, string newContent);
        string GetCommand(int macroIndex);
        string GetContent(int macroIndex);
        bool ContentLengthChanged { get;}
        int MacroCount { get;}
        char StartChar { get;}
        char EndChar { get;}
        void UpdateComplete();
        event EventHandler MacroChanged;
    }
}

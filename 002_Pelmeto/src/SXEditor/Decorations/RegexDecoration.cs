/*
 * Turns each non-empty match of a configurable regular expression into a text range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelmeto.SXEditor.Decorations
{
    public class RegexDecoration : Decoration
    {
        private string _regexString = "";
        
        public string RegexString
        {
            get { return _regexString; }
            set { _regexString = value; }
        }

        public override void UpdateRanges(string text)
        {
            // A fresh list is built on every call, so ranges found in an earlier text never carry
            // over. An empty pattern leaves the list empty.
            _ranges = new List<SXTextRange>();
            if (RegexString != "")
            {
                // An invalid pattern makes the Regex constructor throw. The exception is
                // swallowed, and no ranges result.
                try
                {
                    Regex r = new Regex(RegexString);

                    MatchCollection mc = r.Matches(text);
                    foreach (Match match in mc)
                    {
                        if (match.Length > 0)
                        {
                            _ranges.Add(new SXTextRange(match.Index, match.Length));
                        }
                    }
                }
                catch { }
            }
        }
    }
}

/*
 * Finds the non-overlapping occurrences of each listed string in a text and records them as
 * ranges, replacing the ranges from the previous call.
 */
using System.Collections.Generic;

namespace Pelmeto.SXEditor.Decorations
{
    public class MultiStringDecoration : Decoration
    {
        private List<string> _strings = new List<string>();

        public List<string> Strings
        {
            get { return _strings; }
            set { _strings = value; }
        }

        /// <summary>
        /// The search resumes just past each match, so "aa" in "aaaa" gives ranges at 0 and 2 only;
        /// matches of different strings may overlap, and duplicate list entries add duplicate
        /// ranges.
        /// </summary>
        public override void UpdateRanges(string text)
        {
            _ranges = new List<SXTextRange>();

            foreach (string str in _strings)
            {
                // An empty string would never advance this search, so empty entries are
                // skipped.
                if (str == "")
                    continue;
                int index = text.IndexOf(str, 0);
                while (index >= 0)
                {
                    _ranges.Add(new SXTextRange(index, str.Length));
                    index = text.IndexOf(str, index + str.Length);
                }
            }
        }
    }
}

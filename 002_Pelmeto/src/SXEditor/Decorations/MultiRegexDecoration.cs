/*
 * Marks text by collecting a range for every match of every pattern in RegexStrings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelmeto.SXEditor.Decorations
{
    public class MultiRegexDecoration : Decoration
    {
        private List<string> _regexStrings = new List<string>();

        public List<string> RegexStrings
        {
            get { return _regexStrings; }
            set { _regexStrings = value; }
        }

        public override void UpdateRanges(string text)
        {
            // Rebuilt from scratch on each call, grouped by pattern in list order, with
            // overlapping matches from different patterns all kept; an invalid pattern throws
            // ArgumentException from the Regex constructor, leaving only the ranges found so far.
            _ranges = new List<SXTextRange>();
          
            foreach(string expr in _regexStrings)
            {
                Regex theWantedDel = new Regex(expr);

                MatchCollection match = theWantedDel.Matches(text);
                foreach (Match find in match)
                {
                    _ranges.Add(new SXTextRange(find.Index, find.Length));
                }
            }
        }

    }
}

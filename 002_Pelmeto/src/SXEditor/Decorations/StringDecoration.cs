/*
 * Finds each occurrence of String in a text and stores it as a range in _ranges, which every call
 * rebuilds.
 */
using System;
using System.Collections.Generic;

namespace Pelmeto.SXEditor.Decorations
{
  public class StringDecoration : Decoration
  {
    public string String
    {
      get;
      set;
    }

    public override void UpdateRanges(string text)
    {
      _ranges = new List<SXTextRange>();

      if (text != null && !string.IsNullOrEmpty(this.String))
      {
        // The search resumes after each match, so overlapping matches are skipped: "aa" in "aaaa"
        // gives starts 0 and 2.
        for (int start = text.IndexOf(this.String, 0); start >= 0; start = text.IndexOf(this.String, start + this.String.Length))
        {
          _ranges.Add(new SXTextRange(start, this.String.Length));
        }
      }
    }
  }
}

using System.Collections.Generic;

namespace Pelmeto.SXEditor.Decorations
{
    /// <summary>
    /// A decoration whose ranges are set explicitly rather than found by scanning the text.
    /// </summary>
    public class MultiExplicitDecoration : Decoration
    {
        /// <summary>
        /// SXText ranges
        /// </summary>
        public List<SXTextRange> DecorationRanges
        {
            get { return _decorationRanges; }
            set { _decorationRanges = value; }
        }

        /// <summary>
        /// Updates the SXText range found in the text
        /// </summary>
        /// <param name="text">Text to scan for decorations</param>
        public override void UpdateRanges(string text)
        {
            // The text is ignored. A copy is taken so that later edits to DecorationRanges do not
            // change ranges that are already applied.
            _ranges = new List<SXTextRange>(_decorationRanges);        
        }

        private List<SXTextRange> _decorationRanges = new List<SXTextRange>();
    }
}

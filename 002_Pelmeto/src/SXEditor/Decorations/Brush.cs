/*
 * Base for text decorations: subclasses fill _ranges from the text in UpdateRanges, and callers
 * read a copy of the ranges or look up the range that contains a position.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Pelmeto.SXEditor.Decorations
{
    public abstract class Decoration
    {
        public DecorationType Type { get; set; }

        public Brush Brush { get; set; }

        protected List<SXTextRange> _ranges;

        public Decoration()
        {
            this.Type = DecorationType.TextColor;
        }

        /// <summary>
        /// Returns a new list over the same range objects, so callers cannot change _ranges itself;
        /// null until a subclass has filled it.
        /// </summary>
        public virtual List<SXTextRange> Ranges()
        {
            if (_ranges != null)
            {
                return new List<SXTextRange>(_ranges);
            }

            return null;
        }

        public abstract void UpdateRanges(string text);

        public virtual SXTextRange FindPosInRange(int position)
        {
            if (position < 0)
            {
                throw new ArgumentException("position");
            }

            if (_ranges == null)
            {
                return null;
            }

            // Both bounds are exclusive, so a position equal to Start or End finds nothing; when
            // ranges overlap, the first in list order wins.
            SXTextRange result = _ranges.Find((range) => { return position > range.Start && position < range.End; });
            return result;
        }
    }
}

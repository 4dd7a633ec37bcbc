/*
 * Text ranges used by decorations: a start index and a length, with End worked out as the
 * exclusive index after the last character, plus a variant that also carries text. Only the class
 * or a subclass can set the values.
 */
using System;

namespace Pelmeto.SXEditor.Decorations
{
    public class SXTextRange
    {
        /// <summary>
        /// Start index
        /// </summary>
        public int Start
        {
            get;
            protected set;
        }

        /// <summary>
        /// Length of the range
        /// </summary>
        public int Length
        {
            get;
            protected set;
        }

        /// <summary>
        /// Text range end index
        /// </summary>
        public int End
        {
            // End is exclusive: a range with start 3 and length 4 covers indexes 3 to 6, and End
            // is 7.
            get { return Start + Length; }
        }
        
        /// <summary>
        /// Text range
        /// </summary>
        /// <param name="start">Start index</param>
        /// <param name="length">Length</param>
        public SXTextRange(int start, int length)
        {
            // Zero length is allowed; only negative values are rejected, with ArgumentException.
            if (start < 0)
            {
                throw new ArgumentException("start");
            }
            if (length < 0)
            {
                throw new ArgumentException("length");
            }
            Start = start;
            Length = length;
        }
    }

    public class SXTextRangeEx : SXTextRange
    {
        public string Text
        {
            get;
            protected set;
        }

        public SXTextRangeEx(string text, int start, int length) : base(start,length)
        {
            // The base constructor runs first, so a bad start or length throws before a null text
            // is checked.
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            Text = text;
        }
    }

}

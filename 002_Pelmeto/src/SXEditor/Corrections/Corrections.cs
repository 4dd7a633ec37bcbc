using System;
using System.Collections.Generic;
using System.Text;

namespace Pelmeto.SXEditor.Corrections
{
    /// <summary>
    /// Base class for all corrections
    /// </summary>
    public abstract class Correction
    {
        /// <summary>
        /// Correct a string of potention syntax issues.
        /// </summary>
        /// <param name="text">String to correct</param>
        /// <param name="caretPosition">Position of caret</param>
        /// <returns>Corrected string</returns>
        public abstract string Correct(string text, int caretPosition);

        /// <summary>
        /// Caret position, corrected when required by "Correct"
        /// </summary>
        public int CaretPosition
        {
            get;
            protected set;
        }
    }

    /// <summary>
    /// Helper class for text positions
    /// </summary>
    internal class SXTextPosition : IComparable
    {
        // Position of the text
        public int pos;
        // Text
        public string text;

        // Interface IComparable
        public int CompareTo(Object obj)
        {
            // Orders positions by pos only, so entries with equal positions compare as equal
            // whatever their text.
            SXTextPosition pos = obj as SXTextPosition;
            if (pos == null)
            {
                throw new ArgumentException("Object is not a SXTextPosition");
            }

            if (this.pos == pos.pos)
            {
                return 0;
            }

            if (this.pos < pos.pos)
            {
                return -1;
            }

            return 1;
        }
    }

    /// <summary>
    /// Corrects missing prefixes
    /// </summary>
    public class PrefixCorrection : Correction
    {
        /// <summary>
        /// Prefix
        /// </summary>
        public string Prefix
        {
            get;
            set;
        }

        /// <summary>
        /// Prefixed string
        /// </summary>
        public string PrefixedString
        {
            get;
            set;
        }

        /// <summary>
        /// Corrects the text by inserting a prefix.
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="caretPosition">Position of caret</param>
        /// <returns>String corrected by a prefix</returns>
        public override string Correct(string text, int caretPosition)
        {
            // CaretPosition is updated as a side effect of each insertion so that the caller can
            // put the caret back in place.
            CaretPosition = caretPosition;

            // Examine all prefixed positions
            List<int> positions = ScanPositions(text);

            // Correct positions
            StringBuilder sb = new StringBuilder(text);
            for (int i = 0; i < positions.Count; i++)
            {
                // The text just before each match is checked for the prefix. A match at the start
                // of the text always gets the prefix.
                int startPos = positions[i] - Prefix.Length;
                if (startPos >= 0)
                {
                    string str = sb.ToString(startPos, Prefix.Length);
                    if (str != Prefix)
                    {
                        sb.Insert(positions[i], Prefix);
                        AdjustCaret(positions[i], Prefix.Length);
                        // The adjustment starts at index i, so the current match also moves past
                        // the inserted prefix. This is harmless, because the entry is not read
                        // again.
                        AdjustPositions(positions, i, Prefix.Length);
                    }
                }
                else
                {
                    sb.Insert(positions[i], Prefix);
                    AdjustCaret(positions[i], Prefix.Length);
                    AdjustPositions(positions, i, Prefix.Length);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Examine all prefixed string positions
        /// </summary>
        /// <param name="text">Text</param>
        /// <returns>Positions</returns>
        private List<int> ScanPositions(string text)
        {
            List<int> positions = new List<int>();
            // Matches do not overlap. A null or empty PrefixedString makes IndexOf throw.
            for (int i = text.IndexOf(PrefixedString, 0); i >= 0; i = text.IndexOf(PrefixedString, i + PrefixedString.Length))
            {
                positions.Add(i);
            }

            return positions;
        }

        /// <summary>
        /// Corrects positions
        /// </summary>
        /// <param name="positions">Positions</param>
        /// <param name="index">Index into positions</param>
        /// <param name="offset">Offset length</param>
        private void AdjustPositions(List<int> positions, int index, int offset)
        {
            for (int i = index; i < positions.Count; i++)
            {
                positions[i] = positions[i] + offset;
            }
        }

        /// <summary>
        /// Corrects caret position
        /// </summary>
        /// <param name="insertPos">Insert position</param>
        /// <param name="offset">Offset length</param>
        private void AdjustCaret(int insertPos, int offset)
        {
            // A strict comparison leaves a caret placed right at the match in front of the
            // inserted prefix.
            if (CaretPosition > insertPos)
            {
                CaretPosition = CaretPosition + offset;
            }
        }
    }

    /// <summary>
    /// Corrects missing postfixes
    /// </summary>
    public class PostfixCorrection : Correction
    {
        /// <summary>
        /// Postfix
        /// </summary>
        public string Postfix
        {
            get;
            set;
        }

        /// <summary>
        /// Postfixed string
        /// </summary>
        public string PostfixedString
        {
            get;
            set;
        }

        /// <summary>
        /// Corrects the text by inserting a postfix.
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="caretPosition">Position of caret</param>
        /// <returns>String corrected by a postfix</returns>
        public override string Correct(string text, int caretPosition)
        {
            CaretPosition = caretPosition;

            // Examine all postfixed positions
            List<int> positions = ScanPositions(text);

            // Correct positions
            StringBuilder sb = new StringBuilder(text);
            for (int i = 0; i < positions.Count; i++)
            {
                int startPos = positions[i] + PostfixedString.Length;
                // If the match ends too close to the end of the text to hold the postfix, the
                // postfix is appended without a comparison.
                if (startPos + Postfix.Length <= sb.Length)
                {
                    string str = sb.ToString(startPos, Postfix.Length);
                    if (str != Postfix)
                    {
                        sb.Insert(startPos, Postfix);
                        AdjustCaret(startPos, Postfix.Length);
                        // Only the later matches are shifted, because the insertion comes after
                        // the current match.
                        AdjustPositions(positions, i + 1, Postfix.Length);
                    }
                }
                else
                {
                    sb.Insert(startPos, Postfix);
                    AdjustCaret(startPos, Postfix.Length);
                    AdjustPositions(positions, i + 1, Postfix.Length);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Examine all postfixed string positions
        /// </summary>
        /// <param name="text">Text</param>
        /// <returns>Postions</returns>
        private List<int> ScanPositions(string text)
        {
            List<int> positions = new List<int>();
            for (int i = text.IndexOf(PostfixedString, 0); i >= 0; i = text.IndexOf(PostfixedString, i + PostfixedString.Length))
            {
                positions.Add(i);
            }

            return positions;
        }

        /// <summary>
        /// Corrects positions
        /// </summary>
        /// <param name="positions">Positions</param>
        /// <param name="index">Index into positions</param>
        /// <param name="offset">Offset length</param>
        private void AdjustPositions(List<int> positions, int index, int offset)
        {
            for (int i = index; i < positions.Count; i++)
            {
                positions[i] = positions[i] + offset;
            }
        }

        /// <summary>
        /// Corrects caret position
        /// </summary>
        /// <param name="insertPos">Insert position</param>
        /// <param name="offset">Offset length</param>
        private void AdjustCaret(int insertPos, int offset)
        {
            // A caret at the insert point moves past the postfix, so typing continues after it.
            if (CaretPosition >= insertPos)
            {
                CaretPosition = CaretPosition + offset;
            }
        }
    }
}

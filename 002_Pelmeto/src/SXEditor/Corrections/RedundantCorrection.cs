/*
 * Deletes repeated occurrences of configured strings from a text and keeps CaretPosition
 * consistent with each deletion. Correct gathers all matches, sorts them, then compares
 * neighbouring pairs. Each deletion goes through RemovePosition, which adjusts the caret and
 * shifts the remaining matches so that they keep describing the shrinking edit buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelmeto.SXEditor.Corrections
{
    public class RedundantCorrection : Correction
    {
        private List<string> _redundantStrings = new List<string>();

        public List<string> RedundantStrings
        {
            get { return _redundantStrings; }
            set { _redundantStrings = value; }
        }

        public override string Correct(string text, int caretPosition)
        {
            // This must be set before any removal, because RemovePosition adjusts it in place; the
            // corrected value is left here when Correct returns.
            this.CaretPosition = caretPosition;

            List<SXTextPosition> positions = ScanPositions(text);

            // Sort positions in ascending order
            positions.Sort();

            StringBuilder editBuffer = new StringBuilder(text);

            // Remove double occurences
            for (int i = 0; i < positions.Count; i++)
            {
                if(i + 1 >= positions.Count)
                {
                    break;
                }

                // Example: text "a,,b" with "," has matches at 1 and 2. Because 1 + 1 == 2 they
                // are adjacent, so the match at 1 is deleted, giving "a,b".
                if (positions[i].pos + positions[i].text.Length == positions[i + 1].pos)
                {
                    // Delete first occurence and remove position from positions
                    editBuffer.Remove(positions[i].pos, positions[i].text.Length);
                    RemovePosition(positions, i);

                    // Stepping back makes the loop look at this index again, since the list shrank
                    // and the following entry moved into it.
                    i--;
                }
                else if (positions[i].text == positions[i + 1].text)
                {
                    // Delete second occurence and remove position from positions
                    editBuffer.Remove(positions[i + 1].pos, positions[i + 1].text.Length);
                    RemovePosition(positions, i + 1);

                    i--;
                }
            }

            return editBuffer.ToString();
        }

        private List<SXTextPosition> ScanPositions(string text)
        {
            List<SXTextPosition> positions = new List<SXTextPosition>();
            int index;
            SXTextPosition position;

            // Each string is searched on its own, and a search resumes after the previous hit, so
            // one string never yields overlapping hits. Hits of different strings can still
            // overlap.
            foreach (string redundantString in RedundantStrings)
            {
                // Scan through text
                for (index = text.IndexOf(redundantString, 0);
                     index >= 0;
                     index = text.IndexOf(redundantString, index + redundantString.Length))
                {
                    // Hit
                    position = new SXTextPosition();
                    position.pos = index;
                    position.text = redundantString;

                    positions.Add(position);
                }
            }

            return positions;
        }

        private void RemovePosition(List<SXTextPosition> positions, int index)
        {
            // Update caret position if affected
            if (positions[index].pos < CaretPosition)
            {
                if (CaretPosition >= (positions[index].pos + positions[index].text.Length))
                {
                    // Caret beyond removed text
                    CaretPosition = CaretPosition - positions[index].text.Length;
                }
                else
                {
                    // A caret inside the removed text moves to the removal's start. For example,
                    // removing 3 characters at 2 with the caret at 4 leaves the caret at 2.
                    CaretPosition = CaretPosition - (CaretPosition - positions[index].pos);
                }
            }

            // Decrement other positions
            for (int i = index + 1; i < positions.Count; i++)
            {
                // Later entries lie after the removed one in the sorted list, so each is shifted
                // left by the removed length to stay aligned with the edit buffer.
                positions[i].pos = positions[i].pos - positions[index].text.Length;
            }

            // Remove position out of list
            positions.RemoveAt(index);
        }
    }
}

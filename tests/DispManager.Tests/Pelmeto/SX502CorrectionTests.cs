/*
 * Runs every correction of the SX502 scheme over the text repeatedly until a full pass changes
 * nothing, handing each correction's caret to the next.
 */
using Pelmeto.SXEditor.Corrections;
using Xunit;

namespace DispManager.Tests.Pelmeto
{
    public class SX502CorrectionTests
    {
        [Fact]
        public void RedundantCodesGoAndLineBreaksGetTheSignCode()
        {
            // Runs the SX502 scheme as the editor does: every correction in turn, until nothing changes.
            string text = "$A1$A2red\r\nnext$Cend";
            int caret = text.Length;
            string before;
            do
            {
                before = text;
                foreach (Correction correction in CorrectionSchemeSX502.Scheme.Corrections)
                {
                    text = correction.Correct(text, caret);
                    caret = correction.CaretPosition;
                }
            } while (before != text);

            // At that fixed point the overridden "$A1" is gone, each CRLF is preceded by "$C", and
            // the caret stays at the end.
            Assert.Equal("$A2red$C\r\nnext$C\r\nend", text);
            Assert.Equal(text.Length, caret);
        }
    }
}

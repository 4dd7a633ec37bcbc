using System;
using Pelmeto.SXDisplay.SX502;
using Xunit;

namespace DispManager.Tests.Pelmeto
{
    public class SX502TextConverterTests
    {
        [Fact]
        public void LineBreaksBeforeTheCaretAreDroppedFromTheSignCursor()
        {
            // Caret at 'f' of "ab\r\ncd\r\nef"; the sign text has no CRLF.
            SX502TextConverter.Convert("ab\r\ncd\r\nef", 9);
            Assert.Equal("abcdef", SX502TextConverter.SX502Text);
            Assert.Equal(5, SX502TextConverter.CursorPosition);

            // Caret moves only: the text converted last is kept.
            SX502TextConverter.Convert(4);
            Assert.Equal(2, SX502TextConverter.CursorPosition);
            Assert.Equal("abcdef", SX502TextConverter.SX502Text);

            Assert.Throws<ArgumentNullException>(() => SX502TextConverter.Convert(null, 0));
        }
    }
}

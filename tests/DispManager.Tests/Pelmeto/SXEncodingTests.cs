/*
 * Converts text to the sign's single-byte code page and back with SXEncoding, checking that ASCII
 * passes through unchanged, that the special characters round-trip, and that characters without a
 * sign byte become a question mark either way.
 */
using Pelmeto.SXTools.Fonts;
using Xunit;

namespace DispManager.Tests.Pelmeto
{
    public class SXEncodingTests
    {
        [Fact]
        public void SpecialCharactersRoundTripThroughTheSignCodePage()
        {
            string text = "Grüße 5°C Ä€½";
            byte[] bytes = SXEncoding.GetBytes(text.ToCharArray());

            Assert.Equal(new byte[] { (byte)'G', (byte)'r', 0x81, 0xe1, (byte)'e', (byte)' ', (byte)'5', 0xf8, (byte)'C', (byte)' ', 0x8e, 0x80, 0xab }, bytes);
            Assert.Equal(text, SXEncoding.GetString(bytes));
        }

        [Fact]
        public void CharactersTheSignLacksBecomeQuestionMarks()
        {
            Assert.Equal(new byte[] { 63 }, SXEncoding.GetBytes(new[] { '\u4e2d' }));
            Assert.Equal("?", SXEncoding.GetString(new byte[] { 0x9e }));
        }
    }
}

using Pelmeto.SXTools;
using Xunit;

namespace DispManager.Tests
{
    public class BitArrayTests
    {
        [Fact]
        public void Smoke()
        {
            var b = new BitArray(10);
            Assert.Equal(10, b.NumBits);
        }
    }
}

using System;
using Pelmeto.SXTools;
using Xunit;

namespace DispManager.Tests.Pelmeto
{
    public class BitArrayTests
    {
        [Fact]
        public void PackedBytesGiveTheFirstNumBitsLowBitFirst()
        {
            // 10 inputs read as 2 bytes: 0x05 sets bits 0 and 2, 0xFE sets bit 9 and padding bits.
            BitArray bits = new BitArray(new byte[] { 0x05, 0xFE, 0xFF }, 10);

            Assert.Equal(new[] { true, false, true, false, false, false, false, false, false, true }, bits.ToArray());
            Assert.Equal(new byte[] { 0x05, 0xFE }, bits.ByteArray);
        }

        [Fact]
        public void SetByteAndNumBitsKeepAModuleState()
        {
            // As IcpConModule keeps and copies its output bits.
            BitArray outputs = new BitArray(12);
            outputs.SetByte(1, 0x08);
            Assert.True(outputs[11]);

            BitArray copy = new BitArray(1) { ByteArray = (byte[])outputs.ByteArray.Clone(), NumBits = 12 };
            Assert.Equal(12, copy.ToArray().Length);
            Assert.True(copy[11]);
            Assert.Throws<ArgumentOutOfRangeException>(() => copy[12]);
        }
    }
}

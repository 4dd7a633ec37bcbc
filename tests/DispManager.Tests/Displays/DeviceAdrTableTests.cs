/*
 * Checks that DeviceAdrTable.Init pairs addresses with devices by position and that GetAdr looks
 * up the address of a device. An unknown device and lists of different lengths both throw
 * ArgumentException.
 */
using System;
using DispManager.Displays.Helper;
using Xunit;

namespace DispManager.Tests.Displays
{
    public class DeviceAdrTableTests
    {
        [Fact]
        public void DevicesAreFoundByAddressPosition()
        {
            // Plain objects compare by reference, so only identity links a device to its address.
            object numDisp1 = new object(), numDisp2 = new object();
            var table = new DeviceAdrTable<object>();
            table.Init(new[] { "11", "12" }, new[] { numDisp1, numDisp2 });

            Assert.Equal(new[] { numDisp1, numDisp2 }, table.GetDevices());
            Assert.Equal("12", table.GetAdr(numDisp2));
            Assert.Equal(new[] { "11", "12" }, table.GetAdr());
            Assert.Throws<ArgumentException>(() => table.GetAdr(new object()));
            // One address for two devices is refused.
            Assert.Throws<ArgumentException>(() => table.Init(new[] { "11" }, new[] { numDisp1, numDisp2 }));
        }
    }
}

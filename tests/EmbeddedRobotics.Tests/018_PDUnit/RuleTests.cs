using System;
using System.Runtime.InteropServices;
using PDUnit;
using PDUnit.DeviceControllers;
using Xunit;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// The rules the device list rests on: reading the unit's advertisement and deciding on a
    /// firmware update.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Advertisement_IsReadAsVersionSerialAndCappedBattery()
        {
            var adv = new stAdvertising { Ver = 105, DeviceNumber = 1234, BatPercent = 130, AlteraVer = 3, BluetoothVer = 210, PfrVer = 120, FunctionAndHarware = new byte[4] };
            var bytes = new byte[Marshal.SizeOf<stAdvertising>()];
            var ptr = Marshal.AllocHGlobal(bytes.Length);
            Marshal.StructureToPtr(adv, ptr, false);
            Marshal.Copy(ptr, bytes, 0, bytes.Length);
            Marshal.FreeHGlobal(ptr);

            var data = new PDUnitController().GetAdData(bytes);
            Assert.Equal("1.05/3/2.1/1.2", data.Version);
            Assert.Equal(1234, data.Serial);
            Assert.Equal(100, data.Battery);
        }

        [Fact]
        public void UpdateNeeded_WhenAnyPartIsBelowItsImage_NotOnBadInput()
        {
            var assets = new[] { new VersionInfo { Version = "1.05" }, new VersionInfo { Version = "3" }, new VersionInfo { Version = "2.2" } };
            var c = new PDUnitController();
            Assert.True(c.UpdateNeeded("1.05/3/2.1", assets));
            Assert.False(c.UpdateNeeded("1.05/4/2.2", assets));
            Assert.False(c.UpdateNeeded("1.05/3/2.2/9", assets));
            Assert.False(c.UpdateNeeded("x", assets));
        }
    }
}

using LibUsbDotNet;
using Modbus.Device;
using ModbusSlave;
using WeltaRel;
using WeltaRel.Standard;
using Xunit;

namespace EmbeddedRobotics.Tests.Usb
{
    /// <summary>Tests that attach devices to the (process-wide) USB bus run alone.</summary>
    [CollectionDefinition("UsbBus", DisableParallelization = true)]
    public class UsbBusCollection { }

    [Collection("UsbBus")]
    public class UsbAdapterTests
    {
        [Theory]
        [InlineData(1)]   // DRUsbDirect
        [InlineData(0)]   // DRUsbOriginal
        public void UsbAdapter_CarriesModbusRtu_ToAttachedInstrument(byte protocol)
        {
            using var slave = new ModbusTcpSlave(0, rtu: true).Start();
            slave.HoldingRegisters[10] = 1234;
            var device = new ModbusBridgeUsbDevice(slave.Port, protocol);
            UsbDevice.Attach(device);
            try
            {
                using (var master = ModbusSerialMaster.CreateRtu(new USBAdapter()))
                {
                    master.Transport.ReadTimeout = 1000;
                    Assert.True(UsbAdapterManager.HasConnected);
                    Assert.Equal(new ushort[] { 1234, 0 }, master.ReadHoldingRegisters(1, 10, 2));
                    master.WriteSingleRegister(1, 11, 77);
                    Assert.Equal((ushort)77, slave.HoldingRegisters[11]);
                }
                Assert.False(UsbAdapterManager.HasConnected);
                Assert.False(device.IsOpen);
            }
            finally
            {
                UsbDevice.Detach(device);
                device.Dispose();
            }
        }
    }
}

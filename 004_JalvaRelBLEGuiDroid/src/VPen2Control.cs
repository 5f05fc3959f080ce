using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Android.Bluetooth;
using JalvaRel.Data;
using Java.Util;
using Plugin.Firmware;

namespace JalvaRel.BLE.Gui.Droid
{
    /// <summary>
    /// The ViPen-2 over GATT: the ViPen's link and service (through VPenControl). The setup goes to the control
    /// characteristic and the state is polled there; the download asks C_WAV_CTRL for the header (0x20) and then
    /// for its blocks (0x21), which come as notifications on C_WAV_READ.
    /// </summary>
    public class VPen2Control : IVPen2Control
    {
        private const byte ViPen2_Get_Header = 0x20;
        private const byte ViPen2_Get_Blocks = 0x21;
        private const ushort ViPen_State_Data = 0x0002;

        private static readonly UUID SERVICE = UUID.FromString("378b4074-c2b8-45ff-894c-418739e60000");
        private static readonly UUID C_CTRL = UUID.FromString("3890be9f-3a5e-459d-b799-102365770002");
        private static readonly UUID C_WAV_CTRL = UUID.FromString("3890be9f-3a5e-459d-b799-102365770003");
        private static readonly UUID C_WAV_READ = UUID.FromString("3890be9f-3a5e-459d-b799-102365770004");

        private readonly VPenControl _link = new VPenControl();

        public bool IsConnected => _link.IsConnected;

        public Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token) => _link.ConnectAsync(connection, token);

        public void Dispose() => _link.Dispose();

        private BluetoothGattCharacteristic GetCharacteristic(UUID id)
        {
            if (!IsConnected)
                throw new Exception("GATT is not connected!");
            var service = _link.Gatt.Gatt.GetService(SERVICE) ?? throw new Exception("Service discover error!");
            return service.GetCharacteristic(id) ?? throw new Exception("Cant find characteristics!");
        }

        /// <summary>
        /// Writes the setup; a start (command 1) then waits up to 5 s for the data bit.
        /// </summary>
        public async Task<bool> StartMeasurementAsync(DeviceConnectionInfo connection, OperationToken token, byte[] setup)
        {
            var cControl = GetCharacteristic(C_CTRL);
            if (!await _link.Gatt.Write(setup, cControl, TimeSpan.FromSeconds(3), true))
                throw new Exception("Characteristics set error!");
            if (BitConverter.ToUInt32(setup, 0) != (uint)VIPEN2_BT_COMMAND.START)
                return true;
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 5000 && token?.IsAborted != true)
            {
                var state = await _link.Gatt.Read(cControl, TimeSpan.FromSeconds(2), false);
                if (state != null && state.Length >= 2 && (BitConverter.ToUInt16(state, 0) & ViPen_State_Data) > 0)
                    return true;
                await Task.Delay(100);
            }
            return false;
        }

        public async Task<VPen2Data> Download(DeviceConnectionInfo connection, OperationToken token)
        {
            var cControl = GetCharacteristic(C_WAV_CTRL);
            var cRead = GetCharacteristic(C_WAV_READ);
            try
            {
                if (!await _link.Gatt.SubscribeAsync(cRead, true, TimeSpan.FromSeconds(5), true))
                    throw new Exception("Subscription error!");
                var result = new stVPen2Data();
                result.Header = (await Request(cControl, ViPen2_Get_Header, Marshal.SizeOf<stVPen2Header>(), token)).Deserialize<stVPen2Header>();
                var blockSize = Marshal.SizeOf<stVPen2Block>();
                var blocks = await Request(cControl, ViPen2_Get_Blocks, blockSize * result.Header.BlockCount, token);
                for (int i = 0; i < result.Header.BlockCount; i++)
                    result.Blocks.Add(new ArraySegment<byte>(blocks, i * blockSize, blockSize).ToArray().Deserialize<stVPen2Block>());
                return new VPen2Data { Header = result };
            }
            catch
            {
                if (token?.IsAborted == true)
                    return null;
                throw;
            }
            finally
            {
                try
                {
                    await _link.Gatt.SubscribeAsync(cRead, false, TimeSpan.FromSeconds(5), true);
                }
                catch { }
            }
        }

        /// <summary>Starts collecting size bytes of notifications, then writes the request.</summary>
        private async Task<byte[]> Request(BluetoothGattCharacteristic cControl, byte request, int size, OperationToken token)
        {
            var read = _link.Gatt.ReadBlockWithNotificationAsync(C_WAV_READ, TimeSpan.FromSeconds(30), token, size);
            var write = _link.Gatt.Write(new byte[] { request, 0 }, cControl, TimeSpan.FromSeconds(2), false);
            await Task.WhenAll(read, write);
            if (!write.Result)
                throw new Exception("Characteristics set error!");
            return read.Result ?? throw new Exception("Blocks read error!");
        }
    }
}

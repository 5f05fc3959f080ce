using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.Util;
using Plugin.Firmware;
using Plugin.Firmware.Android;

namespace JalvaRel.BLE.Gui.Droid
{
    /// <summary>
    /// IGattLink of the firmware plugin over GATTConetionTools: one connection, characteristics by service and id.
    /// </summary>
    public class GattLink : IGattLink
    {
        private readonly GATTConetionTools _gatt = new GATTConetionTools();

        public async Task<bool> ConnectAsync(string address, TimeSpan timeout)
        {
            // The address is hex pairs joined by '-' (as the controls take it) or ':'.
            var bytes = address.Trim().Split('-', ':').Select(s => Convert.ToByte(s, 16)).ToArray();
            var device = await Task.Run(() => BluetoothAdapter.DefaultAdapter.GetRemoteDevice(bytes));
            return await _gatt.ConnectGattAsync(device, timeout, false)
                && await _gatt.DiscoverServicesAsync(timeout);
        }

        private BluetoothGattCharacteristic Find(Guid service, Guid characteristic)
        {
            return _gatt.Gatt?.GetService(UUID.FromString(service.ToString()))?.GetCharacteristic(UUID.FromString(characteristic.ToString()))
                ?? throw new Exception("Cant find characteristics!");
        }

        public Task<byte[]> ReadAsync(Guid service, Guid characteristic, TimeSpan timeout) => _gatt.Read(Find(service, characteristic), timeout, true);

        public Task<bool> WriteAsync(Guid service, Guid characteristic, byte[] value, TimeSpan timeout) => _gatt.Write(value, Find(service, characteristic), timeout, true);

        public async Task DisconnectAsync()
        {
            await _gatt.DisconnectGattAsync(TimeSpan.FromSeconds(5));
            _gatt.Deinit();
        }
    }
}

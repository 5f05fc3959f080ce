namespace JalvaRel.BLE
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// The address as a Bluetooth stack writes it: upper-case hex pairs joined by colons.
        /// </summary>
        public static string BluetoothAddress(this IDevice device)
        {
            return device.Address.ToString(":");
        }
    }
}

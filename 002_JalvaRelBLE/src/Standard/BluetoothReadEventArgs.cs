using System;

namespace JalvaRel.BLE.Standard
{
    /// <summary>
    /// Bytes read from a Bluetooth connection.
    /// </summary>
    public class BluetoothReadEventArgs : EventArgs
    {
        public BluetoothReadEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}

using System;
using System.Runtime.InteropServices;
using JalvaRel.Data;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Header put before a raw block sent through the firmware channel: its length and CRC-16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_Bluetooth_FirmwareHeader
    {
        public uint Length;
        public ushort CRC;
        public ushort Reserved;

        public static byte[] Wrap(byte[] data)
        {
            var header = new T_Bluetooth_FirmwareHeader
            {
                Length = (uint)data.Length,
                CRC = Crc16.Calculate(data, 0, data.Length)
            }.Serialize();
            var ret = new byte[header.Length + data.Length];
            Buffer.BlockCopy(header, 0, ret, 0, header.Length);
            Buffer.BlockCopy(data, 0, ret, header.Length, data.Length);
            return ret;
        }
    }
}

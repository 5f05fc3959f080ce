using System;

namespace PDUnit.Communication
{
    /// <summary>
    /// CRC-16 (Modbus) of a packet as the two bytes sent on the wire, low byte first.
    /// </summary>
    public static class Utils
    {
        public static byte[] CalculateCrc(byte[] data)
        {
            var crc = JalvaRel.Data.Crc16.Calculate(data, 0, data.Length);
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}

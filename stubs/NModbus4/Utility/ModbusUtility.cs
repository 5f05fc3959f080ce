// Stands in for NModbus4's Modbus.Utility.ModbusUtility: the RTU CRC16 (polynomial 0xA001, start 0xFFFF).
namespace Modbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>CRC16 of the bytes, low byte first as it goes on the wire.</summary>
        public static byte[] CalculateCrc(byte[] data) => CalculateCrc(data, 0, data.Length);

        public static byte[] CalculateCrc(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}

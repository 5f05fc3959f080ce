namespace JalvaRel.Data
{
    /// <summary>
    /// Modbus CRC-16 (polynomial 0xA001 reflected, start 0xFFFF) used by the device setup records.
    /// </summary>
    public static class Crc16
    {
        public static ushort Calculate(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (var i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (var b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}

namespace TORROZO.Conversion
{
    /// <summary>
    /// CRC-32 (polynomial 0xEDB88320) of the DAT files, stored in their last four bytes.
    /// </summary>
    public static class CRC32
    {
        private static readonly uint[] Table = CreateTable();

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                for (var k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        public static uint Calculate(byte[] data, int length)
        {
            var crc = 0xFFFFFFFF;
            for (var i = 0; i < length; i++)
                crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace JalvaRel.IO.F73
{
    /// <summary>
    /// Sequential layout with 4-byte packing fixes field order and padding, so the struct maps
    /// byte-for-byte onto the block descriptor; reordering fields breaks that mapping.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stF73BlockInfo
    {
        public UInt16 BlockId;       // ID блока
        public UInt16 BlockDataType; // Data type in block
        public UInt32 TimeJalvarel;    // Время в секундах от 31.12.1999
        public UInt16 BlockArchived; // Признак записи
        public UInt16 R0;

        public DateTime Time
        {
            // Seconds count from a local midnight, e.g. 86400 gives 01.01.2000 00:00.
            get { return ZERO_TIME.AddSeconds(TimeJalvarel); }
        }

        static readonly DateTime ZERO_TIME = new DateTime(1999, 12, 31, 0, 0, 0, DateTimeKind.Local);
    }
}

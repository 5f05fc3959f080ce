using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
    /// <summary>
    /// Device date and time, one byte per part (year from 2000), 6 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StDateTime
    {
        public byte Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Min;
        public byte Sec;

    }
}

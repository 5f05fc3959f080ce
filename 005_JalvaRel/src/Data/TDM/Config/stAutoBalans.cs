/*
 * Four one-byte date fields, stored in the order month, year, day, hour, for four bytes in total.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stAutoBalans
    {
        public byte Month;

        public byte Year;

        public byte Day;

        public byte Hour;
    }
}

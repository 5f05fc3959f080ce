/*
 * Four single bytes in the declared order Month, Year, Day, Hour, making 4 bytes with no padding.
 */
namespace JalvaRel.Data.CtRelay
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stAutoBalans
    {
        public byte Month;
        public byte Year;
        public byte Day;
        public byte Hour;
    }
}

/*
 * Two single-byte fields and no padding, so each array entry takes exactly 2 bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stMeasurementsInfo
    {
        public byte Hour;
        public byte Min;
    }
}

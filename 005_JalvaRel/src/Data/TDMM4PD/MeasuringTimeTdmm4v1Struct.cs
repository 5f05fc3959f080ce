/*
 * A two-byte hour and minute pair; Pack 4 adds no padding.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MeasuringTimeTdmm4v1Struct
    {
        public byte Hour;
        public byte Min;
    }
}

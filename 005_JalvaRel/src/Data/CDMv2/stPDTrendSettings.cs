/*
 * Fixed 14-byte record of ushort and short fields, with the two byte fields last at offsets 12 and
 * 13. Alignment is 2, so there is no tail padding.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stPDTrendSettings
    {
        public ushort DeltaValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public short[] ZeroValueHF;
        public ushort RisingTrendCoeff;
        public ushort FallingTrendCoeff;
        public ushort JumpExistCoeff;
        public byte TrendType;
        public byte JumpType;
    }
}

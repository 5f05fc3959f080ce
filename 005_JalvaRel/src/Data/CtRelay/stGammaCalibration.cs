/*
 * A uint, three floats sized by MaxBushingCountOnSide and 20 reserved bytes, at offsets 0, 4 and
 * 16, for a 36-byte record.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stGammaCalibration
    {
        public uint Date;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public float[] BushingCurrentK;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public byte[] reserved;
    }
}

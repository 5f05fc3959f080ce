/*
 * Two back-to-back arrays of 4-byte elements, so the record is exactly 4 × (MaxFilterLevels +
 * MaxFilterLevelsAdd) bytes with no padding.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stPDFilterSetup
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxFilterLevels)] public uint[] FilterParam;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxFilterLevelsAdd)] public float[] FilterParamAdd;
    }
}

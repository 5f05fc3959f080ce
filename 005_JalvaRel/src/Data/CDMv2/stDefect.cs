/*
 * Fixed binary record of one defect: four ushort fields at offsets 0, 2, 4 and 6, then a
 * two-element short array, making 12 bytes with no padding.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stDefect
    {
        public ushort DefectID;
        public ushort DefectIntensity;
        public ushort DefectProbality;
        public ushort DefectDetectionMethod;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public short[] ProbablyDefectPlace;
    }
}

/*
 * Trend and jump settings in 14 packed bytes: six 16-bit values, two of them signed in
 * ZeroValueUHF, followed by two type bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stPDTrendSettings
    {
        public ushort DeltaValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public short[] ZeroValueUHF; //sint16
        public ushort RisingTrendCoeff;
        public ushort FallingTrendCoeff;
        public ushort JumpExistCoeff;
        public byte TrendType;
        public byte JumpType;
    }
}

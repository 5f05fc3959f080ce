/*
 * Gas-analysis settings for up to 32 gases, packed into 186 bytes: 4+1+1 header bytes, 128 bytes
 * of float thresholds, a 32-bit value, 32 unit bytes and 16 reserved bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stGasesInfo
    {
        public int GasAnalyzeEnable;
        public byte GasAnalyzeDevice;
        public byte GasAnalyzeOnPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxGases)]
        public float[] GasesThreshold;
        public uint GasesThresholdEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxGases)]
        public byte[] GasesUnit;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] reserved;
    }
}

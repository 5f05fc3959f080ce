/*
 * One partial-discharge channel record of 45 bytes with Pack 1. stPDSetupInfo embeds six of them,
 * so any size change here shifts every later field there.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stChannelSetupInfo
    {
        public byte On;
        public byte OnCalibr;
        public float ChannelSensitivity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] P;
        /// <summary>
        /// Takes one byte because eCHPhase is based on byte.
        /// </summary>
        public eCHPhase CHPhase;
        public ushort NumSens;
        public byte SensorID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public short[] dBAmplThreshold;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] dBEnrgyThreshold;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Reserved;
    }
}

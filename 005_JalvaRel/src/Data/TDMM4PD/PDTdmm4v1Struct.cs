/*
 * Partial-discharge settings with Pack 4, embedding fifteen ChannelTdmm4v1Struct records inline, a
 * count set by the literal 15 rather than a shared constant. Padding follows lone bytes, as after
 * SaveMode before ReadingSinPeriods and after PhaseShift before PhShift.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PDTdmm4v1Struct
    {
        public byte SaveMode;
        public ushort ReadingSinPeriods; //uint16
        public byte SaveDays;
        public byte SaveNum;
        public byte PhaseShift; //uint8
        public ushort PhShift; //uint16
        public byte CalcSpeedStackSize; //uint8
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public ChannelTdmm4v1Struct[] ChannelInfo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PSpeed; //uint16

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PJump; //uint16
        public byte SyncType;
        public float InternalSyncFrequency;
        public float PulsesAmpl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Reserve;
    }
}

/*
 * Holds the measurement setup record as one sequential Pack = 4 layout. It embeds per-channel
 * stChannelSetupInfo entries and the filter, TDR and PID blocks, so the whole setup marshals as a
 * single buffer.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stPDSetupInfo
    {
        public byte SaveMode;
        /// <summary>
        /// One pad byte after SaveMode puts this at offset 2.
        /// </summary>
        public ushort ReadingSinPeriods;
        public byte SaveDays;
        public byte SaveNum;
        public ushort NoiseFiltering;
        public ushort NoiseLevel;
        public byte SyncType;
        /// <summary>
        /// After SyncType at offset 10, one pad byte aligns this float to offset 12. PDPulse and
        /// HoldOffPulse follow at 16 and 20.
        /// </summary>
        public float SyncFrequency;
        public uint PDPulse;
        public uint HoldOffPulse;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public uint[] AutoTriggerLevel;
        public ushort AutoTriggering;
        public ushort Gain;
        public ushort WatchFunctionEnabled;
        public ushort WatchFunctionTriger;
        public ushort WatchFunctionSec;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)] public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)] public ushort[] PJump;
        public ushort CalcSpeedStackSize;
        /// <summary>
        /// Each element is a full stChannelSetupInfo, so any size change to that struct is
        /// multiplied here by Consts.MaximumPDChannels.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaximumPDChannels)] public stChannelSetupInfo[] ChannelSetup;
        public stCDMFilterSetup Filters;
        public stTDRParameters TDRInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxADCPDChannels)] public ushort[] ADCPDChannelsNullLIne;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] PhShifts;
        public ushort DoCalcPowerShift;
        public stPIDSettings PIDSettings;
        public byte TotalFilterCoeff;
        public byte VLF_sync;
        public byte Amplification;
        public byte Free;
        public float VoltageCoeff;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 108)] public byte[] Reserved;
    }
}

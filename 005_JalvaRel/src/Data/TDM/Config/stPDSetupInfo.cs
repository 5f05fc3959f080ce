/*
 * Partial-discharge setup block packed with Pack 1, so fields follow each other with no gaps. It
 * embeds six stChannelSetupInfo records (270 bytes), sixteen stPDFilterSetup records (704 bytes),
 * and the diagram filter, cable and monitoring settings. Each nested struct keeps its own size, so
 * a change in any of them moves every later field here.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stPDSetupInfo
    {
        public byte SaveMode;
        /// <summary>
        /// Sits at offset 1, directly after the one-byte SaveMode, because Pack 1 leaves no
        /// padding.
        /// </summary>
        public ushort ReadingSinPeriods;
        public byte SaveDays;
        public byte SaveNum;
        public ushort PhShift;
        public byte CalcSpeedStackSize;
        public byte PDMaxWidth;
        public byte PDIntervalTime;
        public byte ThirtyPercentsLevel;
        public byte FiberNetID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxPDChannels)]
        public stChannelSetupInfo[] ChannelInfo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxSpeedLimit)]
        public ushort[] PSpeed;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxSpeedLimit)]
        public ushort[] PJump;

        public byte SyncType;
        public float InternalSyncFrequency;
        public float PulsesAmpl;

        public float PulsesFreq;
        public ushort CalcPDILimit;

        public byte AutoNoiseOnOff;
        public ushort Noise_mV;
        public uint HFTrigger;
        public int UHFTrigger;

        public uint Gain;
        public uint SignalPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] PDSource; //0-HF, 1-UHF

        /// <summary>
        /// Must hold exactly MaxFilters (16) filter setups.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxFilters)]
        public stPDFilterSetup[] Filters;
        /// <summary>
        /// A six-byte block; its Pack 4 adds nothing because every field in it is one byte.
        /// </summary>
        public stParamDiagFiltr FiltrInfo; // Параметры диаграммного фильтра
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PDNoisePulses;
        public stCableSetupInfo CableSetup;
        public ushort WatchFunctionEnabled;
        public ushort WatchFunctionTriger;
        public ushort WatchFunctionSec;
        public ushort SumTableLimit;
        /// <summary>
        /// This nested struct has no StructLayout of its own but takes 12 bytes under default
        /// layout.
        /// </summary>
        public stMonitoringSetup MonitoringSetup;
        public short UHFTriggerDelta;
        public ushort HFTriggerDelta;
        public byte ADC_Freq_Div;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] Reserved;
    }
}

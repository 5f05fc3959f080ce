    /*
     * Similar settings to PDTdmm4v1Struct, with the counters widened to 16 bits and no PhaseShift
     * field. It adds filter, detection and trend settings, and is exposed as an IReportBlock.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct PDTdmm4v2Struct : IReportBlock
        {
            /// <summary>
            /// Six 16-bit fields fill offsets 0 to 11 with no padding, so offsets from
            /// PDTdmm4v1Struct do not carry over.
            /// </summary>
            public UInt16 SaveMode;
            public UInt16 ReadingSinPeriods;
            public UInt16 SaveDays;
            public UInt16 SaveNum;
            public UInt16 PhShift;

            public UInt16 CalcSpeedStackSize;

            /// <summary>
            /// Starts at offset 12 whatever the alignment of ChannelTdmm4v2Struct, since 12 is a
            /// multiple of four; every later field shifts with its size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public ChannelTdmm4v2Struct[] ChannelInfo;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] PSpeed;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] PJump;

            public UInt16 SyncType;

            public Single InternalSyncFrequency;

            public ParamDiagFilterTdmm4v2Struct FiltrInfo;
            public Byte PDMaxWidth;
            public Byte PDIntervalTime;
            public Byte ThirtyPercents;

            public Byte TenPercents;

            public UInt16 SwitchOffDetection;
            public UInt16 DetectionMethod;
            public Single DetectionLevel;

            public TrendAlarmTdmm4v2Struct TrendSetup;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public Byte[] Reserve;
        }
    }

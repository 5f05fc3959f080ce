    /*
     * Save, phase shift and speed settings with fifteen channel entries, sync settings and a
     * 64-byte reserve, under 4-byte packing.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct PDTdmm4v1Struct
        {
            public Byte SaveMode;
            /// <summary>
            /// A padding byte after SaveMode puts this field at offset 2; another after PhaseShift
            /// puts PhShift at 8.
            /// </summary>
            public UInt16 ReadingSinPeriods;
            public Byte SaveDays;
            public Byte SaveNum;
            public Byte PhaseShift;
            public UInt16 PhShift;

            public Byte CalcSpeedStackSize;

            /// <summary>
            /// Starts at offset 11 or later, depending on the alignment of ChannelTdmm4v1Struct,
            /// and every later field shifts with that struct's size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public ChannelTdmm4v1Struct[] ChannelInfo;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] PSpeed;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] PJump;

            public Byte SyncType;

            public Single InternalSyncFrequency;

            public Single PulsesAmpl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Byte[] Reserve;
        }
    }

    /*
     * Same field sequence as InfoTdmm2v1Struct but with 42 alarm and 42 warning thresholds, so
     * every field after WarningThresholds sits 96 bytes later.
     */
    using JalvaRel.Setup;
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InfoTdmm2v2Struct
        {
            public UInt16 DisplayFlag;
            public Byte RelayMode;
            public UInt16 TimeOfRelayAlarm;
            public Byte OutTime;
            public Byte DeviceNumber;
            public Byte BaudRate;
            public Byte ModBusProtocol;
            public Byte Parity;


            public UInt32 Channels;


            /// <summary>
            /// Starts at offset 16, after the same padding bytes at 3 and 11 as in the v1 block;
            /// its 42 floats take 168 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 42)]
            public Single[] AlarmThresholds;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 42)]
            public Single[] WarningThresholds;

            public UInt32 BinAlarmEnable;
            public UInt32 BinAlarmThresholds;
            public UInt32 SignalOffLevel;


            public UInt16 NonZipped;
            public UInt16 Ionistor;
            public UInt16 NonFiltered;

            public UInt16 MaxMeasurement;

            /// <summary>
            /// Begins at offset 372, which makes the block 424 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 52, ArraySubType = UnmanagedType.I1)]
            public Byte[] reserved;
        }
    }

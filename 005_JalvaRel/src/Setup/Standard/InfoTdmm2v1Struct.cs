    /*
     * Device, port and threshold settings under 4-byte packing, exposed as an IReportBlock. Thirty
     * alarm thresholds and thirty warning thresholds sit between the port settings and the binary
     * alarm masks.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InfoTdmm2v1Struct : IReportBlock
        {
            public UInt16 DisplayFlag;
            public Byte RelayMode;
            /// <summary>
            /// Packing puts this field at offset 4, which leaves a padding byte after RelayMode;
            /// Channels likewise lands at 12 after a padding byte at 11.
            /// </summary>
            public UInt16 TimeOfRelayAlarm;
            public Byte OutTime;
            public Byte DeviceNumber;
            public Byte BaudRate;
            public Byte ModBusProtocol;
            public Byte Parity;


            public UInt32 Channels;




            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Single[] AlarmThresholds;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Single[] WarningThresholds;

            public UInt32 BinAlarmEnable;
            public UInt32 BinAlarmThresholds;
            public UInt32 SignalOffLevel;


            public UInt16 NonZipped;
            public UInt16 Ionistor;
            public UInt16 NonFiltered;

            public UInt16 MaxMeasurement;

            /// <summary>
            /// The fields before this reserve take 276 bytes, so the whole block is 328 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 52, ArraySubType = UnmanagedType.I1)]
            public Byte[] reserved;
        }
    }

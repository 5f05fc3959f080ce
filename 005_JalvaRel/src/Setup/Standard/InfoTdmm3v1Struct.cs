    /*
     * Byte-packed device settings with a measurement schedule of one DTime entry plus fifty
     * hour/minute entries, followed by sync, heater and auto-balance settings.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoTdmm3v1Struct
        {
            public Byte DeviceNumber;
            public Byte BaudRate;
            public Byte OutTime;
            /// <summary>
            /// With Pack = 1 this 16-bit field sits unaligned at offset 3.
            /// </summary>
            public UInt16 DisplayFlag;
            public Byte SaveDays;
            public Byte Stopped;
            public Byte Relay;
            public UInt16 TimeOfRelayAlarm;
            public Byte ScheduleType;

            public MeasurementsInfoTdmm3v1Struct DTime;

            /// <summary>
            /// The fifty two-byte entries occupy offsets 13 to 112, so SyncType lands at 113.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public MeasurementsInfoTdmm3v1Struct[] MeasurementsInfo;

            public Byte SyncType;
            public UInt16 InternalSyncFrequency;
            public Byte ModBusProtocol;
            public Byte ReadAnalogFromRegister;

            public Int16 HeaterOnTemperature;

            /// <summary>
            /// Starts at offset 120; every later field shifts with the size of
            /// AutoBalanceTdmm3v1Struct.
            /// </summary>
            public AutoBalanceTdmm3v1Struct AutoBalans;
            public Byte AutoBalansActive;
            public Byte NoLoadTestActive;

            public Byte WorkingDays;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserve;
        }
    }

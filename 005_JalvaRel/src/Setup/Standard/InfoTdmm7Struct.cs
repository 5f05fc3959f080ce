    /*
     * Device, port and schedule settings built only from byte-sized members, so the 4-byte packing
     * inserts no padding and the block is 71 bytes.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InfoTdmm7Struct
        {
            public Byte DeviceNumber;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)]
            public Byte[] BaudRate;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)]
            public Byte[] ModBusProtocol;

            public Byte ActionAtAlarm;


            /// <summary>
            /// DTime occupies offsets 6 and 7, and the twenty MeasurementsInfo entries take 8 to
            /// 47, which places StartMeasurement at 48.
            /// </summary>
            public MeasuringTimeTdmm7Struct DTime;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public MeasuringTimeTdmm7Struct[] MeasurementsInfo;

            public Byte StartMeasurement;
            public Byte ScheduleType;
            public Byte Error;
            public Byte Stopped;
            public Byte Version;
            public Byte NeedSave;
            public Byte Save_sig_spect;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserve;
        }
    }

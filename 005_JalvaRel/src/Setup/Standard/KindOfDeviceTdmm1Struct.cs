    /*
     * Device description block of bytes and 16-bit values under 4-byte packing, 36 bytes in total.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct KindOfDeviceTdmm1Struct
        {
            public Byte DeviceON;
            public Byte Capacity;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public Byte[] MakeUp;

            /// <summary>
            /// MakeUp fills offsets 2 to 16, so a padding byte aligns this field to 18; another
            /// padding byte after TimeToRatedCurrent puts CountPolus at 24.
            /// </summary>
            public UInt16 RotationFrequence;
            public UInt16 LineVol;
            public Byte TimeToRatedCurrent;
            public UInt16 CountPolus;
            public UInt16 RatedCurrent;
            public UInt16 PeakCurrent;
            public Byte KoefCap;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public Byte[] Reserve;
        }
    }

    /*
     * Same sequence as ObjectTdmm2v1Struct with wider tables: three voltages, nine currents, nine
     * C1 entries and six CTKoef entries. This grows the block to 172 bytes.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ObjectTdmm2v2Struct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] RatedVoltage;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9, ArraySubType = UnmanagedType.R4)]
            public Single[] RatedCurrent;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] SyncVoltages;

            public Single RatedFreq;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9, ArraySubType = UnmanagedType.R4)]
            public Single[] C1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] CTKoef;

            /// <summary>
            /// Private, yet still part of the marshalled layout, so its 48 bytes from offset 124
            /// count toward the size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48, ArraySubType = UnmanagedType.I1)]
            private Byte[] reserved;
        }
    }

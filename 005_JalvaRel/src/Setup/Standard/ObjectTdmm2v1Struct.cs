    /*
     * Rated values, sync voltages, frequency and coefficient tables as floats under 4-byte
     * packing, exposed as an IReportBlock and followed by a 48-byte reserve.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ObjectTdmm2v1Struct : IReportBlock
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.R4)]
            public Single[] RatedVoltage;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] RatedCurrent;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] SyncVoltages;

            /// <summary>
            /// Offset 44, after 2 + 6 + 3 floats; C1 follows at 48, and the block totals 136 bytes.
            /// </summary>
            public Single RatedFreq;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] C1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.R4)]
            public Single[] CTKoef;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48, ArraySubType = UnmanagedType.I1)]
            public Byte[] reserved;
        }
    }

    /*
     * Mixed float and byte parameters under 4-byte packing. Four single bytes fill offsets 12 to
     * 15 between Tw and Dt, and two padding bytes after Serviceability put K at 24.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InsulationTdmm1Struct
        {
            public Single Y;
            public Single To;
            public Single Tw;
            public Byte DtTHhr;
            public Byte K21;
            public Byte K22;
            public Byte THo;
            public Single Dt;
            public UInt16 Serviceability;
            public Single K;

            /// <summary>
            /// Ten bytes from offset 28, with the total size rounded up to 40.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public Byte[] Reserve;
        }
    }

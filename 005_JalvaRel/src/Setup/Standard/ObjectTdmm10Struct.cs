    /*
     * Rated values, coefficient tables and default parameters, nearly all floats, under 4-byte
     * packing; the block is 160 bytes.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ObjectTdmm10Struct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] RatedVoltage;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] RatedCurrent;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] C1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] CTKoef;

            public Single RatedFreq;
            public Single PhhDefault;
            public Single PkzDefault;
            public Single P1;
            public Single P2;

            /// <summary>
            /// Nine floats from offset 92, after RatedVoltage, RatedCurrent, C1, CTKoef and five
            /// single floats.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9, ArraySubType = UnmanagedType.R4)]
            public Single[] ZkBase;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] Tg;

            public Single KTrans;

            /// <summary>
            /// Sits at offset 156, and the 2-byte reserve fills 158 and 159, so the size is a
            /// multiple of four without padding.
            /// </summary>
            public Int16 ConnectionGroupAngle;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserve;
        }
    }

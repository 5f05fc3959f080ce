    /*
     * Byte-packed record of a five-byte day/month/year/hour/minute stamp, one nested side-to-side
     * entry starting at offset 5, and an 8-byte reserve.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InitZkParamsTdmm3v1Struct
        {
            public Byte Day;
            public Byte Month;
            public Byte Year;
            public Byte Hour;
            public Byte Min;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public SideToSideDataTdmm3v1Struct[] SideToSideData;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] Reserved;
        }
    }

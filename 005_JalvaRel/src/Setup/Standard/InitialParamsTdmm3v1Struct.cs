    /*
     * Byte-packed record of a five-byte date and time stamp, two nested side parameter entries
     * from offset 5, a BaseVoltageData byte and a 9-byte reserve; the last two move with the size
     * of SideParamsTdmm3v1Struct.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InitialParamsTdmm3v1Struct
        {
            public Byte Day;
            public Byte Month;
            public Byte Year;
            public Byte Hour;
            public Byte Min;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public SideParamsTdmm3v1Struct[] TrSideParam;

            public Byte BaseVoltageData;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public Byte[] Reserve;
        }
    }

    /*
     * Six impedance floats, a load current multiplier, two leak multipliers and a 56-byte reserve,
     * exposed as an IReportBlock; the offsets run 0, 24, 28 and 36 for a 92-byte block.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct M3Tdmm2v1Struct : IReportBlock
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public Single[] M3Impedance;

            public Single M3ILoadMul;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Single[] M3ILeakMul;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserved;
        }
    }

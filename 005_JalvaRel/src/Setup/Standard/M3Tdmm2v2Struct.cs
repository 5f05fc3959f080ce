    /*
     * Same sequence as M3Tdmm2v1Struct but with nine impedance floats, so every later field sits
     * 12 bytes further on and the block grows to 104 bytes.
     */
    using JalvaRel.Setup;
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct M3Tdmm2v2Struct
        {
            /// <summary>
            /// Nine floats occupy offsets 0 to 35, which puts M3ILoadMul at 36.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public Single[] M3Impedance;

            public Single M3ILoadMul;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Single[] M3ILeakMul;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56, ArraySubType = UnmanagedType.I1)]
            public Byte[] reserved;
        }
    }

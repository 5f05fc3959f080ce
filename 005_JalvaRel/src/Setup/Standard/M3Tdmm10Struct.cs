    /*
     * Six impedance floats, one current multiplier, six sensor capacity floats and an 8-byte
     * reserve. Every float falls on a 4-byte boundary, so there is no padding and the size is 60.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct M3Tdmm10Struct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] M3Impedance;

            public Single M3IMul;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] M3SensorCapacity;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserve;
        }
    }

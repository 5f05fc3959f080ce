    /*
     * An on/off byte followed by a 16-byte reserve; all members are bytes, so packing adds no
     * padding and the size is 17.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct HumidityTdmm7Struct
        {
            public Byte On_Off;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserve;
        }
    }

    /*
     * Input selection bytes, shift values and float multiplier tables under 4-byte packing, 264
     * bytes in total.
     */
    using JalvaRel.Setup;
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InputTdmm10Struct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)]
            public Byte[] UInput;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)]
            public Byte[] IInput;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)]
            public Byte[] RestoreChannel;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)]
            public Byte[] SchType;

            /// <summary>
            /// The four 3-byte arrays fill offsets 0 to 11, which puts this field at 12 and, after
            /// a padding byte, ShiftU at 14.
            /// </summary>
            public Byte ShiftOnZerroType;

            public Int16 ShiftU;

            public Single Mul1;
            public Single Mul2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.R4)]
            public Single[] Mul3;



            /// <summary>
            /// Mul3 ends at offset 107, so this field sits at 108, and two padding bytes place MulX
            /// at 112.
            /// </summary>
            public Int16 ShiftI;

            /// <summary>
            /// Unlike the byte-sized MulX in the Tdmm2 input blocks, these are thirty floats.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30, ArraySubType = UnmanagedType.R4)]
            public Single[] MulX;


            public Single PhhKoef;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserve;
        }
    }

    /*
     * Multiplexer state, shift and multiplier settings under 4-byte packing, exposed as an
     * IReportBlock; the block is 140 bytes.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InputTdmm2v1Struct : IReportBlock
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Byte[] MuxState;

            public Byte ShiftOnZerroType;
            /// <summary>
            /// Lands at offset 4 and is followed by two padding bytes, so Mul1 starts at 8.
            /// </summary>
            public Int16 ShiftU;

            public Single Mul1;
            public Single Mul2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public Single[] Mul3;

            public Int16 ShiftI;


            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] RestoreChannel;

            /// <summary>
            /// Thirty single bytes here, at offsets 80 to 109.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Byte[] MulX;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Byte[] Reserved;
        }
    }

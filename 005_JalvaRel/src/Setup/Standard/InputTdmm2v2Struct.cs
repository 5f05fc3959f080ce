    /*
     * Same sequence as InputTdmm2v1Struct, plus separate voltage and current multiplexer states in
     * front and a MuxState pair after ShiftI; these added bytes shift every later field.
     */
    using JalvaRel.Setup;
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InputTdmm2v2Struct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Byte[] MuxUState;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Byte[] MuxIState;

            public Byte ShiftOnZerroType;

            /// <summary>
            /// ShiftOnZerroType at offset 6 leaves a padding byte, so this field sits at 8, and two
            /// more padding bytes put Mul1 at 12.
            /// </summary>
            public Int16 ShiftU;

            public Single Mul1;
            public Single Mul2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public Single[] Mul3;

            public Int16 ShiftI;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] MuxState;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] RestoreChannel;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Byte[] MulX;

            /// <summary>
            /// Ends at offset 145; the struct rounds up to 148 bytes because its floats need 4-byte
            /// alignment.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Byte[] reserved;
        }
    }

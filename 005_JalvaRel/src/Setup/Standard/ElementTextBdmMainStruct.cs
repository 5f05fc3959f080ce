    /*
     * Fixed-layout record holding three rows of element text and the element's coordinates, laid
     * out sequentially with 4-byte packing so it can be marshalled to and from a raw buffer.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ElementTextBdmMainStruct
        {
            /// <summary>
            /// Sets the inline length of all three text rows, so changing it moves Coordinates,
            /// which starts at offset 3 × 20 = 60.
            /// </summary>
            public const Int32 MAX_SYMBOL_COUNT = 20;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SYMBOL_COUNT, ArraySubType = UnmanagedType.I1)]
            public Byte[] TextUp;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SYMBOL_COUNT, ArraySubType = UnmanagedType.I1)]
            public Byte[] TextCenter;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SYMBOL_COUNT, ArraySubType = UnmanagedType.I1)]
            public Byte[] TextDown;

            public ElementCoordsBdmMainStruct Coordinates;
        }
    }

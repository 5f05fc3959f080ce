    /*
     * Network address block made of three inline byte arrays: a 4-byte IP, a 4-byte mask and a
     * 6-byte MAC.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EthernetBdmMainStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)]
            public Byte[] Ip;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)]
            public Byte[] Mask;

            /// <summary>
            /// Every member is byte-sized, so no padding is inserted: Mac sits at offset 8 and the
            /// block is 14 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)]
            public Byte[] Mac;
        }
    }

    /*
     * Device addressing, port, side control, timing, temperature coefficient, threshold tables and
     * K/B tables under 4-byte packing, exposed as an IReportBlock. The layout totals 380 bytes, so
     * resizing any array shifts every field after it.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct InfoTdmm3v2Struct : IReportBlock
        {
            public UInt16 DeviceNumber;
            public Byte DeviceNumberAddr;

            /// <summary>
            /// Aligned to offset 4, which leaves one padding byte after DeviceNumberAddr.
            /// </summary>
            public Int32 BaudRate;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)]
            public Byte[] ModBusProtocol;

            public Byte PortParity;

            public Byte LVSideControl;
            public Byte LVSideMeasType;
            public Byte HVSideControl;
            public Byte HVSideMeasType;

            /// <summary>
            /// HVSideMeasType ends at offset 14, so a padding byte at 15 pushes this field to 16.
            /// </summary>
            public UInt16 BaseMeasurementTimeSeconds;
            public UInt16 LoadCurrentsMeasPeriodMinutes;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] TgTemperCoefHV;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] TgTemperCoefLV;

            /// <summary>
            /// This table and ThresholdToRelay hold twenty-four 32-bit entries each, 96 bytes per
            /// table, and together span offsets 44 to 235.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24, ArraySubType = UnmanagedType.I4)]
            public Int32[] ThresholdActivity;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24, ArraySubType = UnmanagedType.I4)]
            public Int32[] ThresholdToRelay;

            public UInt32 SavePeriodSeconds;

            /// <summary>
            /// K and B hold twelve floats each, at offsets 240 and 288. Because their lengths are
            /// equal, an index that is valid in one is valid in the other.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12, ArraySubType = UnmanagedType.R4)]
            public Single[] K;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12, ArraySubType = UnmanagedType.R4)]
            public Single[] B;

            public Single NominalLoadCurrent;

            public UInt16 LoadCalcType1;
            public UInt16 LoadCalcType2;

            public Int32 CalcTgOrShift;

            /// <summary>
            /// Reserve starts at offset 348.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
            public Byte[] Reserve;
        }
    }

    /*
     * Measurement settings under 4-byte packing, exposed as an IReportBlock. They run from
     * frequency and paired current, voltage and time limits, through four base unbalance and four
     * base measure entries, to load current and voltage tables kept as amplitude and angle arrays.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MeasurementTdmm3v2Struct : IReportBlock
        {
            public Int32 Frequency;

            /// <summary>
            /// MinCurrent, MinVoltage, WarningTime and AlarmTime hold two 4-byte entries each, 8
            /// bytes apiece, and fill offsets 4 to 35.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.R4)]
            public Single[] MinCurrent;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.R4)]
            public Single[] MinVoltage;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I4)]
            public Int32[] WarningTime;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I4)]
            public Int32[] AlarmTime;

            /// <summary>
            /// Starts at offset 36; everything from BaseMeasure onward shifts with the sizes of the
            /// two nested structs.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public BaseUnbalanceTdmm3v2Struct[] BaseUnbalance;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public BaseMeasureTdmm3v2Struct[] BaseMeasure;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] LoadCurrentSens;

            /// <summary>
            /// Each amplitude array and its angle array have equal lengths, three here and six for
            /// the voltage pair, so one index stays in range for both.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] LoadCurrentBaseAmpl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.R4)]
            public Single[] LoadCurrentBaseAngle;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] VoltageFromPTAmpl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.R4)]
            public Single[] VoltageFromPTAngle;
        }
    }

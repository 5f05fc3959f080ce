    /*
     * Byte-packed settings block with no padding anywhere. It holds ten single-byte parameters,
     * two nested side setups, four more byte parameters and a 29-byte reserve.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GammaTdmm3v1Struct
        {
            public Byte ReadOnSide;
            public Byte MaxParameterChange;
            public Byte AlarmHysteresis;
            public Byte AllowedPhaseDispersion;
            public Byte DaysToCalculateTrend;
            public Byte DaysToCalculateTCoefficient;
            public Byte AveragingForGamma;
            public Byte ReReadOnAlarm;

            public Byte MinDiagGamma;
            public Byte NEGtg;


            /// <summary>
            /// Starts at offset 10 and is marshalled inline as two entries, so every later field
            /// moves with the size of SideTdmm3v1Struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public SideTdmm3v1Struct[] GammaSideSetup;

            public Byte DaysToCalculateBASELINE;

            public Byte LoadChannel;
            public Byte ReduceCoeff;
            public Byte CurrentGain;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 29)]
            public Byte[] Reserve;
        }
    }

    /*
     * Byte-packed two-byte hour and minute pair; InfoTdmm3v1Struct embeds fifty-one of them.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MeasurementsInfoTdmm3v1Struct
        {
            public Byte Hour;
            public Byte Min;
        }
    }

    /*
     * Hour and minute stored as one byte each, forming a two-byte record with no padding.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MeasuringTimeTdmm4v2Struct
        {
            public Byte Hour;
            public Byte Min;
        }
    }

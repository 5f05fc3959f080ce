    /*
     * Hour and minute bytes forming a two-byte entry; InfoTdmm7Struct embeds twenty-one of them.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MeasuringTimeTdmm7Struct
        {
            public Byte Hour;
            public Byte Min;
        }
    }

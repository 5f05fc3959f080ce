    /*
     * A two-byte record of hour and minute; neither field needs alignment, so no padding appears.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MeasuringTimeTdmm5Struct
        {
            public Byte Hour;
            public Byte Min;
        }
    }

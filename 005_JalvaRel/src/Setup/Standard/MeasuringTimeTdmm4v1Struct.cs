    /*
     * Two single bytes for hour and minute, so the 4-byte packing leaves the size at two.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MeasuringTimeTdmm4v1Struct
        {
            public Byte Hour;
            public Byte Min;
        }
    }

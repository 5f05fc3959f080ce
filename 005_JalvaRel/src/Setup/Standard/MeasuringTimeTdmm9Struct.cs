    /*
     * Hour and minute held as two bytes, with no padding between or after them.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MeasuringTimeTdmm9Struct
        {
            public Byte Hour;
            public Byte Min;
        }
    }

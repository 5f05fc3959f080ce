    /*
     * Hour and minute as single bytes; packing adds no padding, so the record is two bytes.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MeasurementsInfoTdmm1Struct
        {
            public Byte Hour;
            public Byte Min;
        }
    }

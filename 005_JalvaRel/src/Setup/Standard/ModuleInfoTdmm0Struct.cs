    /*
     * Three 16-bit fields, type, Modbus address and status, packed with no padding into six bytes.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ModuleInfoTdmm0Struct
        {
            public UInt16 Type;

            public UInt16 ModbusAddress;

            public UInt16 Status;
        }
    }

    /*
     * Eight 16-bit fields packed with no padding into 16 bytes and exposed as an IReportBlock;
     * each field takes two bytes at an even offset from 0 to 14.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ModuleConnectionParamsTdmm0Struct : IReportBlock
        {
            public UInt16 IsConnected;

            public UInt16 Type;

            public UInt16 ModbusAddress;

            public UInt16 Rate;

            public UInt16 DataInterval;

            public UInt16 ConnectionInterface;

            public UInt16 Parameter1;

            public UInt16 Parameter2;
        }
    }

    /*
     * Three 16-bit settings packed with no padding into six bytes, exposed as an IReportBlock.
     */
    using System;
    using System.Runtime.InteropServices;

    namespace JalvaRel.Setup.Standard
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EventParamsTdmm0Struct : IReportBlock
        {
            public UInt16 Mode;
            public UInt16 WaitingTopLevel;
            public UInt16 WaitingModules;
        }
    }

/*
 * Wraps the CDMv2 stSetup, named in full, as a report block and setup.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm4v3Struct : IReportBlock, IDeviceSetup
    {
        public JalvaRel.Data.CDMv2.stSetup Setup;
    }
}

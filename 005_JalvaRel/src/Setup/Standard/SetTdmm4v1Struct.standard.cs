/*
 * Device setup made of a device info block followed by a PD block, with Pack = 4.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm4v1Struct : IReportBlock, IDeviceSetup
    {
        public DeviceTdmm4v1Struct Info;
        public PDTdmm4v1Struct PDInfo;
    }
}

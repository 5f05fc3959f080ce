/*
 * Device setup and report block: a SetupValid int, then the info, object, M3 and input blocks in
 * order, with Pack = 4.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm2v1Struct : IReportBlock, IDeviceSetup
    {
        public int SetupValid;
        public InfoTdmm2v1Struct SetupInfo;
        public ObjectTdmm2v1Struct ObjectInfo;
        public M3Tdmm2v1Struct M3Info;
        public InputTdmm2v1Struct InputInfo;
    }
}

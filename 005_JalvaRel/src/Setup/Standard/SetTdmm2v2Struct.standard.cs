/*
 * Same shape as the v1 setup, but built from the v2 info, object, M3 and input blocks after
 * SetupValid, with Pack = 4.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm2v2Struct : IReportBlock, IDeviceSetup
    {
        public int SetupValid;

        public InfoTdmm2v2Struct SetupInfo;
        public ObjectTdmm2v2Struct ObjectInfo;
        public M3Tdmm2v2Struct M3Info;
        public InputTdmm2v2Struct InputInfo;
    }
}

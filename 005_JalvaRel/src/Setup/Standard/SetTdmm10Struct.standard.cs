/*
 * Device setup whose image is the SetupValid int followed by the device, object, M3 and input
 * blocks, in that order, with Pack = 4.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm10Struct : IReportBlock, IDeviceSetup
    {
        public int SetupValid;
        public DeviceTdmm10Struct Info;
        public ObjectTdmm10Struct Obj;
        public M3Tdmm10Struct M3;
        public InputTdmm10Struct Input;
    }
}

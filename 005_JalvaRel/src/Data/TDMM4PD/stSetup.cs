/*
 * Joins the device settings and the partial-discharge settings into one block, with the device
 * settings first.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSetup
    {
        public DeviceTdmm4v1Struct SetupInfo;
        public PDTdmm4v1Struct PDSetupInfo;
    }
}

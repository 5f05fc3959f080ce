/*
 * Wraps the CDMv2 stSetup block as a marshalled device setup.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.CDMv2;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetCdmv2Struct : IDeviceSetup
    {
        public stSetup Setup;
    }
}

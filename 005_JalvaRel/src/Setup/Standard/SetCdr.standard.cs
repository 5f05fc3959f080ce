/*
 * Wraps the TDM Config stSetup as a device setup, packed byte-aligned.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetCdrStruct : IDeviceSetup
    {
        public stSetup Setup;
    }
}

/*
 * Wraps the TDM Config stSetup as a device setup with Pack = 1.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetTdm3fStruct : IDeviceSetup
    {
        public stSetup Setup;
    }
}

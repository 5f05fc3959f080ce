/*
 * Wraps the Tim3 stSetup as a device setup with Pack = 4.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.Tim3;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTim3Struct : IDeviceSetup
    {
        public stSetup Setup;
    }
}

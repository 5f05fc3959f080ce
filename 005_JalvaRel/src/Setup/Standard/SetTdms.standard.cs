/*
 * Wraps the TDM Config stSetup; there is no StructLayout, so the default sequential layout
 * applies.
 */
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Setup.Standard
{
    public struct SetTdmsStruct : IDeviceSetup
    {
        public stSetup Setup;
    }
}

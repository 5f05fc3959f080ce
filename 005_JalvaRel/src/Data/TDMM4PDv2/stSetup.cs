using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PDv2
{
    /// <summary>
    /// Setup block of a TDMM4PD v2: device settings, then PD settings, as in the TDMM4PD setup.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSetup
    {
        public stDeviceSetupInfo SetupInfo;
        public stPDSetupInfo PDSetupInfo;
    }
}

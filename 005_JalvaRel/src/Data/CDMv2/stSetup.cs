using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    /// <summary>
    /// The whole CDM v2 (CDM-6/15/30/45, TDMM4PDv3) setup image in order, as in the CDM30 and CDM45
    /// setup records, ending with the CRC.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSetup
    {
        public stVersionInfo VerInfo;
        public stScheme Scheme;
        public stDeviceSetupInfo SetupInfo;
        public stPDSetupInfo PDSetupInfo;
        public ushort CRC;
    }
}

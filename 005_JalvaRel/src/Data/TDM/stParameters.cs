using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// Header block of a TDM-family PD measurement (TDMM3F, TDM-S, CDR, GIS-DM, MDR, PD analyzers):
    /// the device versions and the PD parameters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class stParameters
    {
        public stVersionDevice Version;
        public stPDParameters PDParameters;
    }
}

using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PDv2
{
    /// <summary>
    /// Header block of a TDMM4PD v2 PD measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public stPDParameters PDParameters;
    }
}

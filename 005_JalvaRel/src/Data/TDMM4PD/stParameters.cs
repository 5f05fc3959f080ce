using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    /// <summary>
    /// Header block of a TDMM4PD PD measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public stPDParameters PDParameters;
    }
}

using System.Runtime.InteropServices;

namespace JalvaRel.Data.R2200
{
    /// <summary>
    /// Header block of an R2200 PD measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public stPDParameters PDParameters;
    }
}

using System.Runtime.InteropServices;

namespace JalvaRel.Data.Tim3.PDParams
{
    /// <summary>
    /// Header block of a TIM3 PD measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public stPDParameters PDParameters;
    }
}

using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR
{
    /// <summary>
    /// Header block of a IDR-10 PD measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public stPDParameters PDParameters;
    }
}

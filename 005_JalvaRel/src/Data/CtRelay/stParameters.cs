using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay
{
    /// <summary>
    /// Header block of a CT-Relay PD measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public stPDParameters PDParameters;
    }
}

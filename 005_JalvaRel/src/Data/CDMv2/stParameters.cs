using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    /// <summary>
    /// Header block of a CDM v2 PD measurement (CDM-6/15/30/45, TDMM4PDv3, TDM8 OVM, FILTER-PD):
    /// the measurement record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public stPDData PDParameters;
    }
}

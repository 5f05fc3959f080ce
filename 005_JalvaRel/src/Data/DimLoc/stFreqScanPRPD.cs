using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DimLoc {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stFreqScanPRPD {
        // стурктура данных полосового сканирования по частоте
        public T_Tuner_PDMeasTypes MeasType; // Признак проведения замеров ЧР
        public Single Freq1; // точка1 для ЧР
        public Single Freq2; // точка2 для ЧР
    }
    /// <summary>
    /// The values are stored codes. Keep the numbers when editing.
    /// </summary>
    public enum T_Tuner_PDMeasTypes {
        NoMeas = 0, // Замеры не проводятся
        OneFreq = 1, // Проводятся замеры по точке1
        TwoFreq = 2, // Проводятся замеры по точке2
    }
}

using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    /// <summary>
    /// Six single bytes in sequence, so Pack = 4 adds no padding inside; the structure occupies 6
    /// bytes of fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ParamDiagFilterTdmm4v2Struct
    {
        // Метод расчёта знаков в группе
        public byte CalcType;

        // Процент для фильтра "количество знаков в группе"
        public byte MinCountPercent;
        // Процент для фильтра "количество знаков в группе"
        public byte GroupCountPercent;
        // Процент для фильтра "Интенсивность знаков"
        public byte MinPowerPercent;
        // Процент для фильтра "средняя интенсивность знаков в группе"
        public byte MinAvgPowerPercent;
        // Процент для фильтра "максимальное значение интенсивности знаков в группе"
        public byte MaxPowerPercent;
    }
}

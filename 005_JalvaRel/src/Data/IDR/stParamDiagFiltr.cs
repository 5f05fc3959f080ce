using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR
{
    /// <summary>
    /// Параметры расчета диагностического и фонового ФХЧР
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stParamDiagFiltr
    {        
        /// <summary>
        /// Six bytes with 1-byte alignment, so this record adds no padding where it is embedded.
        /// </summary>
        public byte CalcType;                      // Расчет маски 0 - суммированный за 100 периодов, 1 - статистический
        public byte MinCountPercent;			//Пороговое значение - минимальный процент синусоид для расчета коэффициента при статистическом расчете
		public byte GroupCountPercent;			//Пороговое значение - минимальный процент участков для расчета коэффициента при статистическом расчете
		public byte MinPowerPercent;			//Пороговое значение - минимальный процент амплитуды участка для расчета коэффициента при статистическом расчете
		public byte MinAvgPowerPercent;		//Пороговое значение - минимальный процент среднего значения амплитуды для участка для расчета коэффициента при статистическом расчете
		public byte MaxPowerPercent;			//Пороговое значение - максимальный процент амплитуды участка для расчета коэффициента при статистическом расчете
    }
}

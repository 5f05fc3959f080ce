using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// All fields are private, so they are reached only through marshalling or reflection. The
    /// layout is 1 + 1 + 2 padding + 4 + 4 + 8 = 20 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDefect
    {
        /// <summary>
        /// описание какому типу дефекта относится
        /// <para>
        /// 0 - проблема с поверхностью (аблятивный)
        /// </para>
        /// <para>
        /// 1 - неоднородность по диэлектрической проницаемости (плавучий потенциал)
        /// </para>
        /// </summary>
        private byte DefectID;

        /// <summary>
        /// описание на каком канале зафиксированы выбросы
        /// </summary>
        private byte Channel;

        /// <summary>
        /// интенсивность дефекта [0..100] 
        /// </summary>
        private float DefectIntensity;

        /// <summary>
        /// вероятность существования дефекта [0..100] 
        /// </summary>
        private float DefectProbality;

        /// <summary>
        /// Reserved bytes that keep the record size fixed.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] Reserv;
    }
}

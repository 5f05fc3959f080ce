using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVMV2
{
    /// <summary>
    /// 20 bytes: two bytes, 2 pad bytes, two floats and an 8-byte reserve. This matches the IDR
    /// stDefect layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stDefect
    {                   // структура - описатель Дефекта
        public byte DefectID;					// код дефекта
        public byte Channel;						// Номер канала в котором обнаружен дефект
        public float DefectIntensity;				// Интенсивность дефекта
        public float DefectProbality;				// Вероятность дефекта
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserv;                       // резерв
    }
}

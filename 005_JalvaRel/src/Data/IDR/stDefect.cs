using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    /// <summary>
    /// 20 bytes: two bytes, 2 pad bytes, two floats and an 8-byte reserve.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stDefect {
		public Byte DefectID;                         // код дефекта
		public Byte Channel;                          // Номер канала в котором обнаружен дефект
		public Single DefectIntensity;                // Интенсивность дефекта
		public Single DefectProbality;                // Вероятность дефекта
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] Reserv;                         // резерв
	}
}

using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    /// <summary>
    /// 32 bytes: two bytes, 2 pad bytes, then the sensitivity at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stChannelSetupInfo {		// настройка каждого канала
		public byte On;							// включен, выключен
		public byte StateCalcOn;				// Выводить значения статистики наборов из отдельных периодов 
		public Single ChannelSensitivity;		// Чувствительность канала
		/// <summary>
		/// The eCHPhase enum is byte-backed, so this field is one byte at offset 8.
		/// </summary>
		public eCHPhase CHPhase;                // Фаза сети
		public byte CalcPDILimit;				// Отключение расчета критерия ЧР
        /// <summary>
        /// Single-element arrays must still be supplied with exactly one element.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public UInt16[] Filter;              // Настройка фильтра
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public UInt16[] AmplitudeShift;       // уровень сдвига амплитуды
		/// <summary>
		/// 2 pad bytes put this field at offset 16. The reserve then fills offsets 20 to 31.
		/// </summary>
		public Single SensorCapacity;			//  емкость датчика для измерения канала ЧР в пФ
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public byte[] Reserved;               // резерв
	}
}

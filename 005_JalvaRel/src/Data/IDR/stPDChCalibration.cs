using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    /// <summary>
    /// 2 pad bytes after Status put Date at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stPDChCalibration {			// Калибровка для схем ЧР
		public UInt16 Status;						// Состояние калибровки
		public UInt32 Date;							// Время записи
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public Single[] Amplitudes;					// Амплитуда калибровочного сигнала нормированная на 10 пКл
		/// <summary>
		/// 3 counters end at offset 26. 2 pad bytes put CalibPulsesFreq at 28.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public UInt16[] PulsesCnt;					// Количество импульсов внешнего сигнала
		public Single CalibPulsesFreq;				// Частота следования калибровочных импульсов
		public Single CalibPulsesAmpl;				// Амплитуда калибровочного сигнала
		public Single K1;							// Коэффициент корректировки положительной амплитуды калибровки
		public Single K2;							// Коэффициент корректировки отрицательной амплитуды калибровки
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
		public byte[] reserved;
	}
}

using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stChPDParameters {                     // Параметры каналов для измерений схем ЧР
		public Single ChannelSensitivity;			// Чувствительность канала
		/// <summary>
		/// A 16-bit value followed by a Single, so 2 pad bytes put Q02mV at offset 8.
		/// </summary>
		public UInt16 Q02;							// Кажущийся заряд усредненный (единицы АЦП)
		public Single Q02mV;							// Кажущийся заряд усредненный (mV)
		public Single Q02Plus;							// Кажущийся заряд усредненный по положительной полярности
		public Single Q02Minus;						// Кажущийся заряд усредненный по отрицательной полярности
		public Single Q02nC;							// Кажущийся заряд усредненный (нКл)
		public Single Q02nCPlus;						// Кажущийся заряд усредненный по положительной полярности (нКл)
		public Single Q02nCMinus;						// Кажущийся заряд усредненный по отрицательной полярности (нКл)
		public UInt32 PDI;							// Критерий частичных разрядов
		public UInt32 PDIPlus;							// Критерий частичных разрядов по положительной полярности
		public UInt32 PDIMinus;						// Критерий частичных разрядов по отрицательной полярности
		public UInt32 SumPDAmpl;						// Сумма к.з.
		public UInt32 SumPDPlus;						// Сумма к.з. по положительной полярности
		public UInt32 SumPDMinus;						// Сумма к.з. по отрицательной полярности
		public UInt16 PDI_t;							// Температурный коэффициент критерия частичных разрядов
		public UInt16 PDI_j;							// Ежесуточный прирост критерия частичных разрядов
		public UInt16 Q02_t;							// Температурный коэффициент кажущегося заряда
		public UInt16 Q02_j;							// Ежесуточный прирост кажущегося заряда
		public UInt16 Separations;						// Количество смен знака соседних импульсов
		public UInt16 State;							// Состояние канала
		/// <summary>
		/// Seven 16-bit fields end at offset 70. 2 pad bytes put MatrixLen at 72.
		/// </summary>
		public UInt16 NumberOfPeriods;					// Количество периодов для набора статистики
		public UInt32 MatrixLen;						// Общее количество импульсов
		public UInt16 NoiseLevel;						// RMS-значение уровня помех
		/// <summary>
		/// NoiseLevel ends at 78, so a 30-byte reserve brings the record to 108, a multiple of 4.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)] //считывание по 30 байт, так как в структуре выравнивание делается по 4 байта - byte, ushort
		public Byte[] Reserved;						// Резерв
	}
}

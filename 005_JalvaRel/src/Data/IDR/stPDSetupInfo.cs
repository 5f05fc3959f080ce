using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    /// <summary>
    /// Unlike the CtRelay version, the setup counters here are 16-bit. The two layouts are not
    /// interchangeable.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stPDSetupInfo {				// Настройка схем ЧР
		public UInt16 SaveMode;						// Запись данных в EEPROM
		public UInt16 ReadingSinPeriods;			// Количество периодов сетевого напряжения, в течении которых
													// происходит сбор статистики
		public UInt16 SaveDays;						// интервал в днях с которым происходит сохранение архива
		public UInt16 SaveNum;						// Количество коэффициентов которые записываются за 1 день
		public UInt16 PhShift;						// Сдвиг фаз
		public UInt16 CalcSpeedStackSize;			// Размер стека для преобразования дискретного сигнала в непрерывный с целью ускорения расчета статистических характеристик

		/// <summary>
		/// 3 channel records of 32 bytes fill offsets 12 to 107.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public stChannelSetupInfo[] ChannelInfo;		// настройки каналов
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public UInt32[] P;								// Порог частичных разрядов
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public UInt16[] PSpeed;						// Скорость нарастания фронта частичного разряда
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public UInt16[] PJump;						// Скачок фронта частичного разряда
		/// <summary>
		/// SyncType at 156 is followed by 2 pad bytes, so PowerFreq is at 160.
		/// </summary>
		public UInt16 SyncType;                     // Тип синхронизации с сетью
		public Single PowerFreq;					// Номинальная частота сети
        /// <summary>
        /// A 6-byte nested record at offset 164. Six single bytes follow it.
        /// </summary>
        public stParamDiagFiltr FiltrInfo;          // Параметры расчета диагностического и фонового ФХЧР
		public Byte PDMaxWidth;                     // Полярность зафиксированного разряда
		public Byte PDIntervalTime;                 // Интервал, между циклами измерений ЧР, 
													// Параметры для оценки тренда и отслеживания скачка

		public Byte ThirtyPercents;                 // Интервал в процентах fКТ/fsin на котором диагностируется дефект "плохой контакт"
		public Byte TenPercents;                    // Интервал в процентах fКТ/fsin на котором диагностируется дефект "скользящий разряд"
		public Byte DelayFilter;                    // Период синусоид для фильтрации амплитуды идущих подряд ЧР, меньше которого одиночный ЧР игнорируется
		public Byte CheckVoltage;						// Процент синусоид от общего количества для оценки превышения уровня напряжения установленного в настройках

		/// <summary>
		/// 16 bytes at offset 176. The reserve then ends the record at 240.
		/// </summary>
		public stTrendAlarmSettings TrendSetup;     // Паараметры определения тренда

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
		public byte[] reserved;
	}
}

using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay {
    /// <summary>
    /// Mixing bytes and 16-bit fields relies on padding. SaveMode at 0 is followed by a pad byte so
    /// that ReadingSinPeriods lands at offset 2.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stPDSetupInfo
	{
		// Настройка схем ЧР
		public byte SaveMode;                                                   // Запись данных в EEPROM
		public UInt16 ReadingSinPeriods;                                        // Количество периодов сетевого напряжения, в течении которых происходит сбор статистики
		public byte SaveDays;                                                   // интервал в днях с которым происходит сохранение архива
		public byte SaveNum;                                                    // Количество коэффициентов которые записываются за 1 день
		/// <summary>
		/// A one-byte flag. PhShift is a separate 16-bit value, and PhaseShift is followed by a pad
		/// byte so that PhShift lands at offset 8.
		/// </summary>
		public byte PhaseShift;                                                 // Признак - нужно ли производить синхронизацию с сетью по мантиссе
		public UInt16 PhShift;                                                  // Сдвиг фаз
		public byte CalcSpeedStackSize;                                         // настройка размера стэка преобразования данных

		/// <summary>
		/// Exactly 3 channel entries must be present when marshalling, or the conversion fails.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public stChannelSetupInfo[] ChannelInfo;                                // настройки каналов
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public UInt16[] PSpeed;                                                 // скорость нарастания фронта частичного разряда
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public UInt16[] PJump;                                                  // скачок фронта частичного разряда

		/// <summary>
		/// A byte followed by a Single, so up to 3 padding bytes are inserted before
		/// InternalSyncFrequency to reach a 4-byte boundary.
		/// </summary>
		public byte SyncType;                                          // Тип синхронизации с сетью
		public Single InternalSyncFrequency;                                    // частота синхронизации при внутренней синхронизации
		public Single PulsesAmpl;                                               // Амплитуда калибровочного сигнала
		public Single PulsesFreq;                                               // Частота следования калибровочного сигнала
		/// <summary>
		/// These six thresholds match the fields of stParamDiagFiltr in the same order but are
		/// inlined here rather than nested.
		/// </summary>
		public byte CalcType;											// Расчет маски 0 - суммированный за 100 периодов, 1 - статистический
		public byte MinCountPercent;									// Пороговое значение - минимальный процент синусоид для расчета коэффициента при статистическом расчете
		public byte GroupCountPercent;									// Пороговое значение - минимальный процент участков для расчета коэффициента при статистическом расчете
		public byte MinPowerPercent;									// Пороговое значение - минимальный процент амплитуды участка для расчета коэффициента при статистическом расчете
		public byte MinAvgPowerPercent;									// Пороговое значение - минимальный процент среднего значения амплитуды для участка для расчета коэффициента при статистическом расчете
		public byte MaxPowerPercent;									// Пороговое значение - максимальный процент амплитуды участка для расчета коэффициента при статистическом расчете

		/// <summary>
		/// The reserve size is tied to the device record length. Take bytes from here when adding
		/// fields.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 58)]
		private byte[] reserved;
	}
}

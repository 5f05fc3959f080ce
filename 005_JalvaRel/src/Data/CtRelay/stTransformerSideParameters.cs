using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stTransformerSideParameters {                     // Параметры измерений схем ЧР
		/// <summary>
		/// The arrays below use the literal 3 in SizeConst, so changing this constant does not
		/// resize them.
		/// </summary>
		public const int MaxBushingCountOnSide = 3;                 // сколько вводов на данной стороне трансформатора

		/// <summary>
		/// Each array must hold exactly 3 elements, one per bushing.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public UInt16[] SourceAmplitude;                            // Амплитуда калибровочного сигнала
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public UInt16[] PhaseAmplitude;                             // Амплитуда сигнала частичных разрядов

		public UInt16 Gamma;                                        // Коэффициент диэлектрических потерь
		public UInt16 GammaPhase;                                   // Фаза коэффициента диэлектрических потерь
		public byte KT;                                             // Рабочее значение коэффициента преобразования
		public byte AlarmStatus;                                    // Состояние тревоги
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public UInt16[] RemainingLife;                              // Рассчитанное значение остаточного срока службы
		/// <summary>
		/// DefectCode sits at offset 24. One pad byte follows it so that ChPhaseShift starts at
		/// offset 26.
		/// </summary>
		public byte DefectCode;                                     // Код обнаруженного дефекта
		public Int16 ChPhaseShift;                                  // Сдвиг фаз в канале

		public byte Trend;                                          // Тренд
		public byte KTPhase;                                        // Фаза по которой рассчитывается значение коэффициента преобразования

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public UInt16[] SignalPhase;                                // Фаза сигнала в точке подключения
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public UInt16[] SourcePhase;                                // Фаза калибровочного сигнала

		/// <summary>
		/// 2 padding bytes before this field put it at offset 44.
		/// </summary>
		public float Frequency;                             // частота в сети

		/// <summary>
		/// Temperature at 48 is followed by a pad byte, so C starts at offset 50.
		/// </summary>
		public byte Temperature;                                    // текущая температура с датчика

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public UInt16[] C;                              // Емкости вводов
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public Int16[] tg;                              // tg углов вводов

		public UInt16 ExternalSyncShift;                            // Сдвиг синхронизации

		/// <summary>
		/// The reserve fills offsets 64 to 127, making the record 128 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public Byte[] Reserved;
	}
}

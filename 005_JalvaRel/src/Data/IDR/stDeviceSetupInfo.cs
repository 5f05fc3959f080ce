using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    /// <summary>
    /// ScheduleType and dTime take 3 bytes. The 50 schedule entries fill offsets 3 to 102.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stDeviceSetupInfo {	// настройка общая для прибора
		public Byte ScheduleType;                // тип расписания: 0 - фиксированное по времени в течение суток, 1 - пав таймеру с произвольным интервалом (dTime)
		/// <summary>
		/// This field is used only when ScheduleType is 1.
		/// </summary>
		public stMeasurementsInfo dTime;         // время измерения, с произвольным интервалом (dTime), если ScheduleType = 1
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public stMeasurementsInfo[] MeasurementsInfo;	// информация о расписании замеров, год
		/// <summary>
		/// A pad byte before this field aligns it to offset 104.
		/// </summary>
		public UInt32 DisplayFlag;               // тип отображения для экрана светодиодов : 0 - диаграмма, 1 - чиселка
		public Byte RelayMode;                   // режим работы реле тревоги : 0 - Тревога, 1 - Норма
		public Byte MaxRelayLevel;               // Режим работы реле при выходе за град отображения		
		public UInt16 TimeOfRelayAlarm;          // время срабатывания реле тревоги
		public Byte OutTime;                     // время засыпания
		/// <summary>
		/// These 2-byte arrays each need exactly 2 elements. Together they fill offsets 113 to 120.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public Byte[] DeviceNumber;              //	номер 
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public Byte[] BaudRate;                  //	скорость передачи
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public Byte[] ModBusProtocol;            //	протокол MODBUS(ASCII, RTU)
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public Byte[] PortParity;
		public Byte Stopped;                     // Признак остановки прибора : 0 - прибор работает, 1 - остановлен
		/// <summary>
		/// This field is 16-bit while its neighbours are bytes. It sits at offset 122.
		/// </summary>
		public UInt16 AlarmEnable;               // Признак возможности выдачи тревог : 0 - тревоги разрешены, 1 - тревоги запрещены
		public Byte ReReadOnAlarm;				// признак перечитывания всех данных в случае выдачи тревоги : 0 - все данные, 1 - только часть
		public Byte BoardVersion;                // версия платы расширениия (для узнавания наличия платы четырёх релуи наличия выхода канала IDR
		/// <summary>
		/// 2 pad bytes after BoardVersion put this field at offset 128.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public Single[] RatedVoltage;              // номинальное напряжение IDR (масштабирование амплитуды частичных разрядов для отображения на IDR)
		public UInt16 LowVoltagePercent;		// пороги для отображения амплитуд сигналов ЭЧР в это время можно отображать в долях уровня номинального напряжения
		public UInt16 HighVoltagePercent;		// пороги для отображения амплитуд сигналов ЭЧР в это время можно отображать в долях уровня номинального напряжения
		/// <summary>
		/// The reserve fills offsets 136 to 195.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
		public Byte[] reserved;
	}
}

using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// The region marks fields of the older 32-bit layout. TrendSetup and reserved come after it,
    /// so the old fields must keep their order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDeviceSetupInfo
    {
        #region поля старого формата 32 бит

        /// <summary>
        /// Тип расписания
        /// <para>1 - Непрерывное измерение</para>
        /// <para>0 - По расписанию</para>
        /// </summary>
        public byte ScheduleType; //0 - выполняется, 1 непрерывное измерение

        /// <summary>
        /// Время чтения с устройства по расписанию
        /// </summary>
        public stMeasurementsInfo dTime;

        /// <summary>
        /// Расписание
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public stMeasurementsInfo[] MeasurementsInfo;

        ////32-256 bit  - display bits


        /// <summary>
        /// Битовое поле
        /// <para>
        /// 0 бит - опрос прибора каждый час
        /// </para>
        /// <para>
        /// 1 бит - первый вход
        /// </para>
        /// <para>
        /// 2 бит - непрерывный мониторинг
        /// </para>
        /// <para>
        /// 3 бит - в матрицах отображать только положительные решетки
        /// </para>
        /// </summary>
        public uint DisplayFlag;

        /// <summary>
        /// 1 - вкл  2 - реле выкл, 
        /// </summary>
        public byte RelayMode;

        /// <summary>
        /// The unit of this field is not defined here.
        /// </summary>
        public ushort TimeOfRelayAlarm;

        /// <summary>
        /// Valid values are 0, 1, 2, 5, 10 and 60. A value of 0 means never; any other value is
        /// that number of seconds.
        /// </summary>
        public byte OutTime; //0-никогда 1-1di sec 2 2 sec 5 5 sec 10 10 sec 60 60 sec

        // Interface setup

        /// <summary>
        /// Сетевой адрес
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] DeviceNumber;

        /// <summary>
        /// Скорость передачи (бод)
        /// <para>від 0 до 1199 - 300 bod</para>
        /// <para>від 1200 до 2399 - 1200 bod</para>
        /// <para>від 2400 до 4799 - 2400 bod</para>
        /// <para>від 4800 до 9599 - 4800 bod</para>
        /// <para>від 9600 до 14399 - 9600 bod</para>
        /// <para>від 14400 до 19199- 14400 bod</para>
        /// <para>від 19200 до 28799 - 19200 bod</para>
        /// <para>від 28800 і більше- 28800  bod</para>
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] BaudRate;

        /// <summary>
        /// Формат посылки
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ModBusProtocol;

        /// <summary>
        /// Тип устройства (Ведущий или ведомое)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ClientServer;

        /// <summary>
        /// Битность
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] PortParity;

        /// <summary>
        /// Флаг останова 
        /// </summary>
        public byte Stopped;

        /// <summary>
        /// Биты включения расчета аварии для всех каналов  
        /// </summary>
        public ushort AlarmEnable;

        /// <summary>
        /// These are single-byte flags.
        /// </summary>
        public byte ReReadOnAlarm;

        public byte ReadAnalogFromRegisters;

        /// <summary>
        /// Флаг режима обогрева
        /// </summary>
        public short HeaterOnTemperature;

        /// <summary>
        /// Each of the four address octets is held in a ushort, unlike GateWay and NetMask, which
        /// use bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] IP;

        /// <summary>
        /// The array must be exactly 6 bytes long.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Mac_Addres;

        /// <summary>
        /// GateWay and NetMask are each four octets.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] NetMask;

        /// <summary>
        /// The voltage unit is not stated here.
        /// </summary>
        public float RatedVoltage;

        /// <summary>
        /// These are 16-bit mode and flag words; their meanings are not defined here.
        /// </summary>
        public ushort SwitchOnDetectionType;

        public ushort FlashByExternalLEDS;

        /// <summary>
        /// {16 bit} do not CLEAR !
        /// В версии ПО 1.53 это ushort
        /// </summary>
        public float PDDetectionLevel;

        /// <summary>
        /// SaveConfig and WatchEnable are byte flags. Reserv1 and Reser2 pad the old block to a
        /// 4-byte boundary.
        /// </summary>
        public byte SaveConfig;

        public byte WatchEnable;

        /// <summary>
        /// Padding byte.
        /// </summary>
        public byte Reserv1;

        /// <summary>
        /// Padding byte.
        /// </summary>
        public byte Reser2;

        #endregion

        /* ----------------- структура данных для новых алгоритмов поиска трендов */
        public stCDMTrendAlarmSettings TrendSetup;

        /// <summary>
        /// Reserved tail that keeps the overall record size fixed when trend settings change.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] reserved;
    }
}

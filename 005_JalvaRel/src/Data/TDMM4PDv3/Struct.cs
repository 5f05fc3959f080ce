using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PDv3
{
    #region Константы

    /// <summary>
    /// The records below size their channel, filter, defect and similar arrays from these
    /// constants, so changing one changes the marshaled layout.
    /// </summary>
    internal static class Consts
    {
        /// <summary>
        /// Кол-во первичных фильтров.
        /// </summary>
        public const int FiltersSources = 5;

        /// <summary>
        /// Максимальное количество опорных сигналов для фильтрации (общеее количество не должно превышать 5-ти).
        /// </summary>
        public const int MaxFilters = 16;

        /// <summary>
        /// Кол-во предельных уровней констант первичных фильтров.
        /// </summary>
        public const int MaxFilterLevels = 6;

        /// <summary>
        /// Кол-во дополнительных предельных уровней констант первичных фильтров.
        /// </summary>
        public const int MaxFilterLevelsAdd = 2;

        /// <summary>
        /// Кол-во каналов ЧР (По ТЗ - 45). 
        /// </summary>
        public const int MaxADCPDChannels = 6;

        /// <summary>
        /// Максимальное количество элементов схемы (Линий).
        /// </summary>
        public const int MaxSchemeElements = 80;

        /// <summary>
        /// Количество портов.
        /// </summary>
        public const int BOARD_USART_CNT = 2;

        /// <summary>
        /// Максимальное количество измерений (Кнопок) в день. 
        /// </summary>
        public const int MaxMeasurementsPerDay = 50;

        /// <summary>
        /// Общее количество измерений хранимых в FLASH.
        /// </summary>
        public const int PDTypes = 3;

        /// <summary>
        /// Индекс кол-ва скачков с превышениями между разрядами в диапазоне напряжений 110 кВ (10-15 кВ).
        /// </summary>
        public const int JumpIndex110 = 0;

        /// <summary>
        /// Индекс кол-ва скачков с превышениями между разрядами в диапазоне напряжений 330 кВ (15-40 кВ).
        /// </summary>
        public const int JumpIndex330 = 1;

        /// <summary>
        /// Индекс для трендов 30-365.
        /// </summary>
        public const int TrendIndex30365 = 0;

        /// <summary>
        /// Индекс для трендов 10-30.
        /// </summary>
        public const int TrendIndex1030 = 1;

        /// <summary>
        /// Индекс для трендов 10-365.
        /// </summary>
        public const int TrendIndex10365 = 2;

        /// <summary>
        /// Максимальное кол-во уровней тревог.
        /// </summary>
        public const int MaxLimit = 6;

        /// <summary>
        /// Количество мест возможных дефектов.
        /// </summary>
        public const int MaxDefects = 4;

        /// <summary>
        /// Кол-во уставок скорости вращения фазового преобразователя.
        /// </summary>
        public const int MaxSpeedLimit = 2;

        /// <summary>
        /// Максимальное кол-во каналов ЧР (Исходя из размера пакета передачи данных по сети).
        /// </summary>
        public const int MaximumPDChannels = 45;

        /// <summary>
        /// Совместный просмотр сигнала ЧР по каналу.
        /// </summary>
        public const int MaxMeasureBlock = 5;

        /// <summary>
        /// Кол-во каналов датчиков температуры.
        /// </summary>
        public const int TemperatureChannels = 4;

        /// <summary>
        /// Кол-во каналов датчиков влажности.
        /// </summary>
        public const int HumidityChannels = 1;

        /// <summary>
        /// Кол-во пределов измерений.
        /// </summary>
        public const int MaxPDLimits = 2;

        /// <summary>
        /// Кол-во окон синхронизации рефлектометра.
        /// </summary>
        public const int MaxWindows = 2;
    }

    #endregion
    #region Основные типы

    /// <summary>
    /// Тип протокола Modbus.
    /// </summary>
    public enum CDMModbusFunction : byte
    {
        /// <summary>
        /// Данные.
        /// </summary>
        Data = 0,
        /// <summary>
        /// Status led lights (Информация).
        /// </summary>
        Indication = 1,
        /// <summary>
        /// Параметры CR1
        /// </summary>
        CDMCR1 = 2,
        /// <summary>
        /// Параметры CR2
        /// </summary>
        CDMCR2 = 3,
        /// <summary>
        /// Параметры CR3
        /// </summary>
        CDMCR3 = 4
    }

    #endregion

    #region Структуры, перечисления, классы (Поддержка третьего поколения)

    /// <summary>
    /// Фаза сигнала.
    /// </summary>
    public enum eCHPhase : int
    {
        /// <summary>
        /// A.
        /// </summary>
        А,
        /// <summary>
        /// B.
        /// </summary>
        B,
        /// <summary>
        /// C.
        /// </summary>
        C,
        /// <summary>
        /// AB.
        /// </summary>
        AB,
        /// <summary>
        /// AC.
        /// </summary>
        AC,
        /// <summary>
        /// BC.
        /// </summary>
        BC
    }

    /// <summary>
    /// Six UInt32 fields, 24 bytes; two copies sit inline in stDeviceSetupInfo.usart_settings, one
    /// per port in BOARD_USART_CNT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct sam_usart_opt_t {
        /// <summary>
        /// Stored as a plain 32-bit number; the record gives no unit beyond the name.
        /// </summary>
        public uint baudrate;
        /// <summary>
        /// Each option is a full UInt32 even where a small value would fit, so the block keeps a
        /// fixed size of 24 bytes.
        /// </summary>
        public uint char_length;
        /// <summary>
        /// UInt32 code; its meaning is not defined by this layout.
        /// </summary>
        public uint parity_type;
        /// <summary>
        /// UInt32 code, same width as the other port options.
        /// </summary>
        public uint stop_bits;
        /// <summary>
        /// UInt32 code for the channel mode.
        /// </summary>
        public uint channel_mode;
        /// <summary>
        /// Last of the six UInt32 options.
        /// </summary>
        public uint irda_filter;
    }

    /// <summary>
    /// Настройка первичного аналогового фильтра
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAFilterSetup
    {
        /// <summary>
        /// Two single bytes ahead of the UInt16 array; together they keep the coefficient array
        /// two-aligned, giving a total size of 2 + 28 = 30 bytes.
        /// </summary>
        public Byte FilterType;
        /// <summary>
        /// One byte; its position just before AFilterCoeff fixes the array start at offset 2.
        /// </summary>
        public Byte DCGain;
        /// <summary>
        /// Fourteen UInt16 coefficients, 28 bytes inline; must be exactly fourteen elements when
        /// writing.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public UInt16[] AFilterCoeff;
    }

    /// <summary>
    /// Настройки всех фильтров.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCDMFilterSetup
    {
        /// <summary>
        /// Forty-five entries, matching MaximumPDChannels; each stChPDFilterSetup is 20 bytes, so
        /// this array is 900 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaximumPDChannels)]
        public stChPDFilterSetup[] Filters;
        /// <summary>
        /// Sixteen entries, matching MaxFilters; each stPDFilterSetup is 6 × 4 + 2 × 4 = 32 bytes,
        /// so 512 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxFilters)]
        public stPDFilterSetup[] FilterParams;
    }

    /// <summary>
    /// Параметры кабеля.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCableSetupInfo
    {
        /// <summary>
        /// Длина кабеля.
        /// </summary>
        public UInt16 CableLenth;
        /// <summary>
        /// Масштабный коэффициент делителя напряжения.
        /// </summary>
        public UInt16 Ku;
        /// <summary>
        /// Период синхронизирующего сигнала.
        /// </summary>
        public UInt32 SignalLen;
        /// <summary>
        /// Режим синхронизации (по переднему фронту/по заднему фронту) синхроимпульса.
        /// </summary>
        public byte SyncType; 
        /// <summary>
        /// Период времени к-ые акуст.датчик будет ожидать после детектирования синхроимпуса.
        /// </summary>
        public byte ReadDelay;
        /// <summary>
        /// Определяет выполнять ли режим синхронизации по оцифрованнному опорному сигналу
        /// или нет (Вычисление сдвига фазы по расстоянию).
        /// </summary>
        public byte RefON;
        /// <summary>
        /// Резервное поле.
        /// </summary>
        public UInt32 Reserved;
    }

    /// <summary>
    /// Параметры первичного цифрового фильтра
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDFilterSetup
    {
        /// <summary>
        /// Five entries, matching FiltersSources; 10 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.FiltersSources)]
        public UInt16[] Sources;
        /// <summary>
        /// Five entries paired index by index with Sources; 10 bytes, making the struct 20 bytes
        /// with no padding.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.FiltersSources)]
        public UInt16[] EnabledFilters;
    }

    /// <summary>
    /// Информация по каждому ЧР каналу.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelPDParam
    {
        /// <summary>
        /// Канал включен.
        /// </summary>
        public Byte On;
        /// <summary>
        /// Тип измерения.
        /// </summary>
        public Byte MeasType;
        /// <summary>
        /// Состояние канала.
        /// </summary>
        public UInt16 State;
        /// <summary>
        /// Статус тревоги.
        /// </summary>
        public UInt16 AlarmStatus;
        /// <summary>
        /// Фаза сигнала.
        /// </summary>
        public UInt16 CHPhase;
        /// <summary>
        /// Чувствительность.
        /// </summary>
        public float ChannelSensitivity;
        /// <summary>
        /// Номинальное напряжение.
        /// </summary>
        public float RatedVoltage;
        /// <summary>
        /// Параметры стробов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt32[] P;
        /// <summary>
        /// Q02, мкВ.
        /// </summary>
        public float Q02mV;
        /// <summary>
        /// Q02 положительных разрядов, мкВ.
        /// </summary>
        public float Q02mV_Pos;
        /// <summary>
        /// Q02 отрицательных разрядов, мкВ.
        /// </summary>
        public float Q02mV_Neg;
        /// <summary>
        /// ЧРИ, пКл.
        /// </summary>
        public float PDI;
        /// <summary>
        /// ЧРИ положительных разрядов, пКл.
        /// </summary>
        public float PDI_Pos;
        /// <summary>
        /// ЧРИ отрицательных разрядов, пКл.
        /// </summary>
        public float PDI_Neg;
        /// <summary>
        /// Сумма амплитуд ЧР.
        /// </summary>
        public UInt32 SumPDAmpl;
        /// <summary>
        /// Сумма амплитуд ЧР в положительной полярности.
        /// </summary>
        public UInt32 SumPDPlus;
        /// <summary>
        /// Сумма амплитуд ЧР в отрицательной полярности.
        /// </summary>
        public UInt32 SumPDMinus;
        /// <summary>
        /// Q02/t.
        /// </summary>
        public UInt16 Q02_t;
        /// <summary>
        /// Q02/j.
        /// </summary>
        public UInt16 Q02_j;
        /// <summary>
        /// PDI/t.
        /// </summary>
        public UInt16 PDI_t;
        /// <summary>
        /// PDI/j.
        /// </summary>
        public UInt16 PDI_j;
        /// <summary>
        /// Qmaxd.
        /// </summary>
        public UInt16 MaxTrigger;
        /// <summary>
        /// Qmind.
        /// </summary>
        public UInt16 MinTrigger;
        /// <summary>
        /// Кол-во усреднений PRPD.
        /// </summary>
        public UInt32 PRPDAvgs;
        /// <summary>
        /// Макс. напряжение.
        /// </summary>
        public float MaxVoltage;
        /// <summary>
        /// Коифф.
        /// </summary>
        public float Coeff;
        /// <summary>
        /// Смещение начала упакованной/разпакованной таблицы в НАПРЯЖЕНИЯХ в файле.
        /// </summary>
        public UInt32 PackedTableShift;
        /// <summary>
        /// Размер упакованной/распакованной таблицы в байтах в файле.
        /// </summary>
        public UInt32 PackedTableSize;
        /// <summary>
        /// Упакованная/распакованная таблица ЧР.
        /// </summary>
        public UInt32 PackedSourceShift;
        /// <summary>
        /// Size paired with PackedSourceShift above; both UInt32, so offsets past 4 GiB cannot be
        /// recorded.
        /// </summary>
        public UInt32 PackedSourceSize;
        /// <summary>
        /// Two UInt16 fields together fill one four-byte slot before the defect array.
        /// </summary>
        public UInt16 TDRBlocks;
        /// <summary>
        /// Pads TDRBlocks out to four bytes; removing it would leave the marshaler to insert two
        /// padding bytes instead, keeping the size but dropping the named field.
        /// </summary>
        public UInt16 TDRReserved;
        /// <summary>
        /// Four entries, matching MaxDefects; each stDefect of this generation is 4 × 2 + 4 = 12
        /// bytes, so 48 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxDefects)]
        public stDefect[] Defect;
        /// <summary>
        /// Ареус1. Резервное поле.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// NEW !!!  Информация по каждому ЧР каналу.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelSetupInfo
    {
        /// <summary>
        /// Канал включен.
        /// </summary>
        public byte On;
        /// <summary>
        /// Калибровка включена.
        /// </summary>
        public byte OnCalibr; 
        /// <summary>
        /// Чувствительность.
        /// </summary>
        public float ChannelSensitivity;
        /// <summary>
        /// Момент начала преобразования (сдвиг от синхроимпульса).
        /// 0-65535
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt32[] P;
        /// <summary>
        /// Фаза сигнала.
        /// </summary>
        public eCHPhase CHPhase;
        /// <summary>
        /// Номер датчика.
        /// </summary>
        public UInt16 NumSens;
        /// <summary>
        /// ID датчика.
        /// </summary>
        public Byte SensorID;
        /// <summary>
        /// Порог 1-го канала для вычисления амплитуды в dB.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Int16[] dBAmplThreshold ;
        /// <summary>
        /// Порог 1-го канала для вычисления энергетического диапазона в dB.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] dBEnrgyThreshold ;
        /// <summary>
        /// Тип датчика (0 – акустический датчик, 1 – электромагнитный датчик и т.д.).
        /// </summary>
        public Byte SensorType;
        /// <summary>
        /// Пропорционально пределу вычисления ЧРИ, дБ, 0 – 65535 (0 – отключено).
        /// </summary>
        public Int16 CalcPDILimit;
        /// <summary>
        /// 3 уровня первых фильтров.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] FixedTrigger;
        /// <summary>
        /// Параметры кабеля.
        /// </summary>
        public stCableSetupInfo CableParameters;
        /// <summary>
        /// Номинальное напряжение.
        /// </summary>
        public float RatedVoltage;
        /// <summary>
        /// Номер шины.
        /// </summary>
        public byte BusNo;
        /// <summary>
        /// Номер электрического элемента, к которому подключён датчик.
        /// </summary>
        public UInt16 SchemeElement;
        /// <summary>
        /// Режим сохранения.
        /// </summary>
        public byte SaveTDR;
        /// <summary>
        /// Для Lucky Circe.
        /// </summary>
        public byte ChannelMeasureGroup;
        /// <summary>
        /// Арес. Совместный просмотр сигнала ЧР по каналу.
        /// Применяется только для усиленных каналов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt32[] PpC;
        /// <summary>
        /// Ареус2. Верхня и нижняя границы рабочих полос пропускания. Битовая маска фильтрации по частоте.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] FreqLimts;
        /// <summary>
        /// Ареус2. Не используется.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] DurationLimts;
        /// <summary>
        /// Ареус2. Маска включения фильтрации ЧР по частоте. Если не включена – любознательный режим.
        /// </summary>
        public Byte EnableFreqFiltering;
        /// <summary>
        /// Ареус2. Не используется.
        /// </summary>
        public Byte ForFreeUse;
        /// <summary>
        /// Для рассчёта C, Cd, D на RM4.
        /// Уровень шумов для каждого канала.
        /// </summary>
        public UInt16 ChNoiseLevel;
        /// <summary>
        /// Введённая ёмкость измерительного каб.
        /// </summary>
        public float C1;
        /// <summary>
        /// Ёмкость измерительной части.
        /// </summary>
        public float C3;
        /// <summary>
        /// Коэффициент пересчёта для ёмкости.
        /// </summary>
        public float Cd;
        /// <summary>
        /// Чтобы при чтении не сбивались RM4 стробы.
        /// </summary>
        public Byte RM8;
        /// <summary>
        /// Чтобы при чтении не сбивались RM4 стробы.
        /// </summary>
        public Byte RM3;
        /// <summary>
        /// Настройка первичного аналогового фильтра.
        /// </summary>
        public stAFilterSetup FilterSetup;
        /// <summary>
        /// Ареус1. Резервное поле.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// Информация по каждому ЧР каналу.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDefect
    {
        /// <summary>
        /// ID дефекта.
        /// </summary>
        public UInt16 DefectID;
        /// <summary>
        /// Интенсивность дефекта.
        /// </summary>
        public UInt16 DefectIntensity;
        /// <summary>
        /// Вероятность дефекта.
        /// </summary>
        public UInt16 DefectProbality;
        /// <summary>
        /// Информация.
        /// </summary>
        public UInt16 DefectInfo;
        /// <summary>
        /// Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] Reserv;
    }

    /// <summary>
    /// Конфигурация устройства.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDeviceSetupInfo
    {
        /// <summary>
        /// Тип устройства.
        /// </summary>
        public UInt32 DeviceID;
        /// <summary>
        /// Номер устройства.
        /// </summary>
        public UInt32 DeviceNumber;
        /// <summary>
        /// MAC Адрес прибора.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Byte[] mac_address;
        /// <summary>
        /// IP Адрес прибора.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] ip_address;
        /// <summary>
        /// Маска подсети прибора.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] ip_netmask;
        /// <summary>
        /// Шлюз прибора.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] ip_gateway;
        /// <summary>
        /// Порт прибора.
        /// </summary>
        public UInt16 ip_port;
        /// <summary>
        /// Сетевой адрес.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] modbus_addr;
        /// <summary>
        /// Протокол передачи данных.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] ModBusProtocol;
        /// <summary>
        /// Настройки порта.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.BOARD_USART_CNT)]
        public sam_usart_opt_t[] usart_settings;
        /// <summary>
        /// Тип периодического запуска прибора.
        /// </summary>
        public Byte ScheduleType;
        /// <summary>
        /// Время между двумя измерениями.
        /// </summary>
        public stMeasurementsInfo dTime;
        /// <summary>
        /// Массив времён для однодневного запуска.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxMeasurementsPerDay)]
        public stMeasurementsInfo[] MeasurementsInfo;
        /// <summary>
        /// Режим аварийного срабатывания реле.
        /// </summary>
        public Byte RelayMode;
        /// <summary>
        /// Время срабатывания реле аварии.
        /// </summary>
        public UInt16 TimeOfRelayAlarm;
        /// <summary>
        /// Выходной сигнал для светящегося индикатора.
        /// </summary>
        public Byte OutTime;
        /// <summary>
        /// Тип остановки протокола modbus – двухбитный.
        /// </summary>
        public Byte Stopped;
        /// <summary>
        /// Флаги контроля срабатывания тревог.
        /// </summary>
        public UInt16 AlarmEnable;
        /// <summary>
        /// Процент значений, записанных при чтении при котором принимается
        /// решается о повторном чтении.
        /// </summary>
        public Byte ReReadOnAlarm;
        /// <summary>Часовой пояс прибора.
        /// </summary>
        public Int16 TimeZone;

        /// <summary>0 - Transfer of individual commands.
        /// 1 - Broadcast commands.
        /// </summary>
        public byte IsTranslationCommand;
        
        /// <summary>
        /// First and last address of the range used when IsTranslationCommand selects broadcast;
        /// both are single bytes, so addresses run 0 to 255.
        /// </summary>
        public byte TranslationStartAddr;
        /// <summary>
        /// End of the broadcast address range, paired with TranslationStartAddr.
        /// </summary>
        public byte TranslationEndAddr;

        /// <summary>
        /// Температура нагревателя.
        /// </summary>
        public Int16 HeaterOnTemperature;
        /// <summary>
        /// Настройки трендов.
        /// </summary>
        public stPDTrendSettings TrendSetup;
        /// <summary>
        /// Протокол для Ethernet portа.
        /// </summary>
        public byte EthernetProtocol;				// TCP6 or WEB6 Старая версия(Настройка 8 порта)
        /// <summary>
        /// Single byte placed right after EthernetProtocol; the two bytes precede a two-element
        /// byte-sized enum array.
        /// </summary>
        public byte EthernetType;                   // Ethernet type for Rem1 support
        /// <summary>
        /// CDMModbusFunction is declared with byte as its underlying type, so each element marshals
        /// as one byte and the array takes 2 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public CDMModbusFunction[] ModbusFunction;  // Ethernet modbus function для REM4
        /// <summary>
        /// Резервные поля.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 126)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// Электрический компонент (линия).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stElement
    {
        /// <summary>
        /// Тип элемента: 101 - подстанция; 102 - шина; 103 - линия; 104 - трансформатор (обмотка);
        /// 105 - коммутационный аппарат; 106 - емкостной делитель; 107 - сборный шинопровод.
        /// </summary>
        public Byte EType;
        /// <summary>
        /// One byte between EType and SType; the five leading byte fields put LLen at offset 6
        /// after one byte of padding.
        /// </summary>
        public Byte Ch;
        /// <summary>
        /// Тип коммутационного аппарата: (если тип элемента 105):
        /// 1 - разъединитель; 2 - выключатель.
        /// </summary>
        public Byte SType;
        /// <summary>
        /// Тип линии (если тип элемента 103): 1 - КВЛ; 2 - КЛ.
        /// </summary>
        public Byte LType;
        /// <summary>
        /// Фаза элемента (если тип элемента 102 или 103): 
        /// 0 - A; 1 - B; 2, - C; 3 - AB; 4 - AC; 5 - BC.
        /// </summary>
        public Byte LPhase;
        /// <summary>
        /// Длина линии.
        /// </summary>
        public UInt16 LLen;
        /// <summary>
        /// Расстояние от этого элемента до подстанции, соединённой с ним(с конца такого элемента).
        /// Данная длина задаётся для элементов типа 103.
        /// </summary>
        public UInt16 L1;
        /// <summary>
        /// Расстояние от этого элемента до подстанции, соединённой с ним(с конца такого элемента).
        /// Данная длина задаётся для элементов типа 103.
        /// </summary>
        public UInt16 L2;
        /// <summary>
        /// Название кабеля.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public Byte[] cablename;
        /// <summary>
        /// Маркировка кабеля.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public Byte[] cablemark;
        /// <summary>
        /// Масштабный коэффициент делителя напряжения.
        /// </summary>
        public UInt16 Ku;
        /// <summary>
        /// Отметка о том что данная линия является частью элегазового комплектного распределительного устройства.
        /// </summary>
        public Byte PartOfSwitchGear;
        /// <summary>
        /// Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Byte[] reserv;
    }

    /// <summary>
    /// Время срабатывания.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMeasurementsInfo
    {
        /// <summary>
        /// Часы.
        /// </summary>
        public Byte Hour;
        /// <summary>
        /// Минуты.
        /// </summary>
        public Byte Min;
    }

    /// <summary>
    /// Результаты измерений.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDData
    {
        /// <summary>
        /// Время начала.
        /// </summary>
        public StDateTime StartTime;
        /// <summary>
        /// Время окончания.
        /// </summary>
        public StDateTime EndTime;
        /// <summary>
        /// Разрешение таблиц ЧР по амплитуде.
        /// </summary>
        public UInt16 PRPDTableAmplResolution;
        /// <summary>
        /// Разрешение таблиц ЧР по фазе.
        /// </summary>
        public UInt16 PRPDTablePhaseResolution;
        /// <summary>
        /// Состояние по общей ЧР.
        /// </summary>
        public UInt16 State;
        /// <summary>
        /// Матрица ЧР.
        /// </summary>
        public UInt16 Matrix;
        /// <summary>
        /// Частота сигнала.
        /// </summary>
        public float Frequency;
        /// <summary>
        /// Тип PRPDSUM.
        /// </summary>
        public UInt16 SumPRPDType;
        /// <summary>
        /// Размер PRPDSUM.
        /// </summary>
        public UInt32 SumPRPDLen;
        /// <summary>
        /// Тип PRPDSUM original.
        /// </summary>
        public UInt16 SourceType;
        /// <summary>
        /// Размер PRPDSUM original.
        /// </summary>
        public UInt32 SourceLen;
        /// <summary>
        /// Плюс скорость.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)]
        public UInt16[] PSpeed;
        /// <summary>
        /// Минус скорость
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)]
        public UInt16[] PJump;
        /// <summary>
        /// Сдвиг фазы.
        /// </summary>
        public UInt16 PhaseShift;
        /// <summary>
        /// Частота дискретизации ЧР.
        /// </summary>
        public UInt16 ADCFreq;
        /// <summary>
        /// Частота импульсов, генерируемых в режиме стробирирования.
        /// </summary>
        public UInt16 TriggerFreq;
        /// <summary>
        /// Частота дискретизации ЧР (кол-во импульсов ЧР на нулевой канал).
        /// </summary>
        public UInt16 PulsesInterval;
        /// <summary>
        /// Параметры каждого канала.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaximumPDChannels)]
        public stChannelPDParam[] PDTableParam;
        /// <summary>
        /// Длина осциллограммы.
        /// </summary>
        public UInt32 PDWaveLen;
        /// <summary>
        /// Матрица длин
        /// </summary>
        public UInt32 MatrixLen;
        /// <summary>
        /// Тип матрицы.
        /// </summary>
        public UInt16 MatrixType;
        /// <summary>
        /// Тип упаковки.
        /// </summary>
        public UInt16 PackType;
        /// <summary>
        /// Кол-во импульсов на один синхроимпульс.
        /// </summary>
        public UInt16 PDPulses;
        /// <summary>
        /// Тип PRPDSUM virtual.
        /// </summary>
        public UInt16 SumPRPDFreqType;
        /// <summary>
        /// Размер FREQPRPDSUM.
        /// </summary>
        public UInt32 SumPRPDFreqLen;
        /// <summary>
        /// Samples per second ( Reduce from dual use FreqPRPDSumSecSaveKf ).
        /// </summary>
        public UInt16 SumPRPDSecSaved;
        /// <summary>
        /// Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// Настройки цифровых фильтров.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDFilterSetup {
        /// <summary>
        /// Параметры.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxFilterLevels)]
        public UInt32[] FilterParam;
        /// <summary>
        /// Дополнительные параметры.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxFilterLevelsAdd)]
        public float[] FilterParamAdd;
    }

    /// <summary>
    /// Конфигурация модуля ЧР.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDSetupInfo
    {
        /// <summary>
        /// режим сохранения результатов измерений в темпе измерений или с определённым периодом.
        /// </summary>
        public Byte SaveMode;
        /// <summary>
        /// Кол-во обрабатываемых всплесков.
        /// </summary>
        public UInt16 ReadingSinPeriods;
        /// <summary>
        /// Кол-во дней сохранённых результатов измерений.
        /// </summary>
        public Byte SaveDays;
        /// <summary>
        /// Макс. кол-во сохранённых сигналов.
        /// </summary>
        public Byte SaveNum;
        /// <summary>
        /// Порог превышения шумов акустического датчика.
        /// </summary>
        public UInt16 NoiseFiltering;
        /// <summary>
        /// Вероятность превышения сигнала от акустического датчика над шумами.
        /// </summary>
        public UInt16 NoiseLevel;
        /// <summary>
        /// 0. Not defined.
        /// 1. Extern(SYNC).
        /// 2. 3-Phase voltage.
        /// 3. used by firmware.
        /// </summary>
        public Byte SyncType;
        /// <summary>
        /// Частота внутреннего генератора.
        /// </summary>
        public float SyncFrequency;
        /// <summary>
        /// Макс. длина ЧР импульса.
        /// не применяется.
        /// </summary>
        public UInt32 PDPulse;
        /// <summary>
        /// Время в течении которого идёт обработка сигнала.
        /// </summary>
        public UInt32 HoldOffPulse;
        /// <summary>
        /// Амплитуды порога распознавания фаз синхроимпульсов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt32[] AutoTriggerLevel;
        /// <summary>
        /// //Выключает режим стробирования ACТ.
        /// </summary>
        public UInt16 AutoTriggering;
        /// <summary>
        /// Усиление.
        /// </summary>
        public UInt16 Gain;
        /// <summary>
        /// //Вкл\Выкл Серф-функцию.
        /// </summary>
        public UInt16 WatchFunctionEnabled;
        /// <summary>
        /// //Минимальное пороговое значение в процентах ( Дробь числа*100).
        /// </summary>
        public UInt16 WatchFunctionTriger;
        /// <summary>
        /// //Кол-во циклов работы Серф-функции.
        /// </summary>
        public UInt16 WatchFunctionSec;
        /// <summary>
        /// Плюс скорость.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)]
        public UInt16[] PSpeed;
        /// <summary>
        /// Минус скорость
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)]
        public UInt16[] PJump;
        /// <summary>
        /// Размер стека для вычисления скорости распространения ЧР.
        /// </summary>
        public UInt16 CalcSpeedStackSize;
        /// <summary>
        /// Канальная информация.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaximumPDChannels)]
        public stChannelSetupInfo[] ChannelSetup;
        /// <summary>
        /// Настройки фильтров.
        /// </summary>
        public stCDMFilterSetup Filters;
        /// <summary>
        /// Конфигурация ЧРИ.
        /// </summary>
        public stTDRParameters TDRInfo;
        /// <summary>
        /// Порог нулевой линии.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxADCPDChannels)]
        public UInt16[] ADCPDChannelsNullLIne;
        /// <summary>
        /// Ареус2. Скорость вращения фазового преобразователя.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] PhShifts;
        /// <summary>
        /// Ареус2. Доп парам.
        /// </summary>
        public UInt16 DoCalcPowerShift; 
        /// <summary>
        /// Настройка ПИД-регулятора.
        /// </summary>
        public stPIDSettings PIDSettings;
        /// <summary>
        /// Резервные поля.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 116)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// Настройки трендов.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDTrendSettings
    {
        /// <summary>
        /// Всплеск.
        /// </summary>
        public UInt16 DeltaValue;
        /// <summary>
        /// Нуль.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Int16[] ZeroValueHF;
        /// <summary>
        /// Рост.
        /// </summary>
        public UInt16 RisingTrendCoeff;
        /// <summary>
        /// Падение.
        /// </summary>
        public UInt16 FallingTrendCoeff;
        /// <summary>
        /// Кол-во скачков.
        /// </summary>
        public UInt16 JumpExistCoeff;
        /// <summary>
        /// Тип тренда.
        /// </summary>
        public Byte TrendType;
        /// <summary>
        /// Тип количества скачков.
        /// </summary>
        public Byte JumpType;
    }

    /// <summary>
    /// Настройка ПИД-регулятора.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPIDSettings
    {
        /// <summary>
        /// Kp настройка коэффициента пропорционального регулирования.
        /// </summary>
        public float Kp;
        /// <summary>
        /// Ki настройка коэффициента интегрального регулирования.
        /// </summary>
        public float Ki;
        /// <summary>
        /// Kd настройка коэффициента дифференциального регулирования.
        /// </summary>
        public float Kd;
        /// <summary>
        /// Весовой коэффициент дифференцирования по входу с задержкой регулятора.
        /// </summary>
        public float ScalingFactor;
        /// <summary>
        /// Autotrigger - фаза 1-й ЧР импульса.
        /// </summary>
        public UInt16 AutoTriggerDelay;
        /// <summary>
        /// Autotrigger - промежуток между сигналами ЧР.
        /// </summary>
        public UInt16 AutoTriggerGap;
        /// <summary>
        /// Sixty-two reserve bytes bring the record, after 16 bytes of floats and 4 bytes of
        /// UInt16, to 82 bytes, padded by Pack = 4 to 84.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 62)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// Схема
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stScheme
    {
        /// <summary>
        /// Кол-во элементов.
        /// </summary>
        public UInt16 ElementCount;
        /// <summary>
        /// Электрическая схема (набор простейших электрических элементов).
        /// Типы 101,102, 106 - имелись в наличии в разработанной ранее программе (все остальные - новые). 
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSchemeElements)]
        public stElement[] Elements;
        /// <summary>
        /// Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public Byte[] reserv;
    }

    /// <summary>
    /// Параметры опроса рефлектометра для ускорения процесса детектирования временных отметок ВЧ сигналов
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSingleTDRParam
    {
        /// <summary>
        /// Признак использования (0 - Не использовать, иначе - использовать).
        /// </summary>
        public UInt16 Active;
        /// <summary>
        /// Номер канала (0 - Arm10)
        /// </summary>
        public UInt16 NumChan;
        /// <summary>
        /// Количество усредняемых импульсов дефектограммы
        /// </summary>
        public UInt16 Averages;
        /// <summary>
        /// Возможность передачи данных дефектограммы от устройства
        /// </summary>
        public UInt16 Reserved;
        /// <summary>
        /// Параметры окна синхронизации дефектограммы
        /// </summary>
        public stTDRWindowParam Wnd;
    }

    /// <summary>
    /// Параметры рефлектометра
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stTDRParam
    {
        /// <summary>
        /// РВ время блока
        /// </summary>
        public byte DSec;
        /// <summary>
        /// Time-of-block fields run DSec, Sec, Min, Hour, then Year as UInt16, then Month and Day;
        /// this order is part of the device layout, not calendar order.
        /// </summary>
        public byte Sec;
        /// <summary>
        /// One byte.
        /// </summary>
        public byte Min;
        /// <summary>
        /// One byte; with the three before it fills the first four-byte slot.
        /// </summary>
        public byte Hour;
        /// <summary>
        /// Full year as UInt16 at offset 4.
        /// </summary>
        public UInt16 Year;
        /// <summary>
        /// One byte following Year.
        /// </summary>
        public byte Month;
        /// <summary>
        /// One byte; closes the eight-byte time block.
        /// </summary>
        public byte Day;
        /// <summary>
        /// Количество блоков на амплитудную матрицу
        /// </summary>
        public UInt16 CountRFM;
        /// <summary>
        /// Размер буфера под адмплитудную матрицу
        /// </summary>
        public UInt16 SizeRFM;
        /// <summary>
        /// Тип Блока ЧР
        /// </summary>
        public byte TypeBlock;
        /// <summary>
        /// Режим работы сохранения РДМ
        /// </summary>
        public byte RFMSaveMode;
        /// <summary>
        /// UInt16 between the two single bytes above and CountSin; the two bytes before it keep it
        /// two-aligned.
        /// </summary>
        public UInt16 CountAvgRFM;
        /// <summary>
        /// Описание синуса
        /// </summary>
        public UInt16 CountSin;
        /// <summary>
        /// UInt16 channel number.
        /// </summary>
        public UInt16 NumChan;
        /// <summary>
        /// Signed 16-bit trigger level, so negative thresholds are allowed.
        /// </summary>
        public short Trigger;
        /// <summary>
        /// Параметры отображения
        /// </summary>
        public UInt16 StartPhasePos;//Фаза начала синхронизации
        /// <summary>
        /// Closes the phase range opened by StartPhasePos.
        /// </summary>
        public UInt16 EndPhasePos;  //Фаза конца синхронизации
        /// <summary>
        /// Four-byte aligned float; the preceding UInt16 pair keeps it on a boundary with no
        /// padding.
        /// </summary>
        public float dt;
        /// <summary>
        /// Float.
        /// </summary>
        public float Coeff;
        /// <summary>
        /// Float.
        /// </summary>
        public float Freq;
        /// <summary>
        /// Negative-half-period phase range start, paired with EndPhaseNeg.
        /// </summary>
        public UInt16 StartPhaseNeg;
        /// <summary>
        /// End of the negative phase range.
        /// </summary>
        public UInt16 EndPhaseNeg;
        /// <summary>
        /// Signed trigger for the positive half period.
        /// </summary>
        public short TriggerPos;
        /// <summary>
        /// Signed trigger for the negative half period.
        /// </summary>
        public short TriggerNeg;
        /// <summary>
        /// An eight-byte double, but Pack = 4 caps its alignment at four, so it may start on a
        /// four-byte rather than eight-byte boundary; the device layout depends on that.
        /// </summary>
        public double StartRead;

        /// <summary>
        /// Seventy reserve bytes closing the record; the size grows only by changing this count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 70)]
        private Byte[] Reserved;
    }

    /// <summary>
    /// Конфигурация рефлектометра.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stTDRParameters
    {
        /// <summary>
        /// Сохранение данных: 0 - Не сохранять, 1- автоматическое сохранение, 2 - вручную
        /// </summary>
        public UInt16 TDRSaveMode;
        /// <summary>
        /// Кол-во периодов (1-8)
        /// </summary>
        public UInt16 TDRPeriods;
        /// <summary>
        /// Способ запуска: 0 - Прибор запускает периодически pr-TDRSaveMode, 1 - Запускается по порогу
        /// </summary>
        public byte TDRStartMode;
        /// <summary>
        /// Канал От 0 до 0xA отвечает за Arm-10
        /// </summary>
        public byte TDRChannel;
        /// <summary>
        /// Диапазон амплитуд для порога синхроимпульса (Положительный полупериод)
        /// </summary>
        public UInt16 PlusPulsesAmplFrom;
        /// <summary>
        /// Upper bound of the positive amplitude range opened by PlusPulsesAmplFrom.
        /// </summary>
        public UInt16 PlusPulsesAmplTo;
        /// <summary>
        /// Диапазон фаз для порога синхроимпульса (Положительный полупериод)
        /// </summary>
        public UInt16 PlusPulsesPhaseFrom;
        /// <summary>
        /// Upper bound of the positive phase range.
        /// </summary>
        public UInt16 PlusPulsesPhaseTo;
        /// <summary>
        /// Диапазон амплитуд для порога синхроимпульса (Отрицательный полупериод)
        /// </summary>
        public UInt16 MinusPulsesAmplFrom;
        /// <summary>
        /// Upper bound of the negative amplitude range.
        /// </summary>
        public UInt16 MinusPulsesAmplTo;
        /// <summary>
        /// Диапазон фаз для порога синхроимпульса (Отрицательный полупериод)
        /// </summary>
        public UInt16 MinusPulsesPhaseFrom;
        /// <summary>
        /// Upper bound of the negative phase range.
        /// </summary>
        public UInt16 MinusPulsesPhaseTo;
        /// <summary>
        /// Two single bytes that together fill one UInt16 slot before the UInt16 levels.
        /// </summary>
        public byte ManualTDRSyncType;
        /// <summary>
        /// One byte, paired with ManualTDRSyncType.
        /// </summary>
        public byte ManualAvg;
        /// <summary>
        /// UInt16 level threshold.
        /// </summary>
        public UInt16 MinLevelOfExternalPulse;
        /// <summary>
        /// UInt16 level threshold, next to MinLevelOfExternalPulse.
        /// </summary>
        public UInt16 MinLevelOfpublicPulse;
        /// <summary>
        /// Last UInt16 before the two reserve bytes; together they round the record to a four-byte
        /// multiple.
        /// </summary>
        public UInt16 TdrWatchMode;
        /// <summary>
        /// Two bytes that bring the record size to a multiple of four.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// Параметры окна рефлектометра
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stTDRWindowParam
    {
        /// <summary>
        /// Four UInt16 fields, 8 bytes; PhaseFrom and PhaseTo give the window, Trigger and
        /// TriggerMax its level range.
        /// </summary>
        public UInt16 PhaseFrom;
        /// <summary>
        /// End of the phase window started by PhaseFrom.
        /// </summary>
        public UInt16 PhaseTo;
        /// <summary>
        /// Lower trigger level of the window.
        /// </summary>
        public UInt16 Trigger;
        /// <summary>
        /// Upper trigger level; paired with Trigger.
        /// </summary>
        public UInt16 TriggerMax;
    }

    /// <summary>
    /// Информация по версиям.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stVersionInfo
    {
        /// <summary>
        /// Тип устройства.
        /// </summary>
        public UInt16 DeviceType;
        /// <summary>
        /// Версия ПО.
        /// </summary>
        public UInt16 SoftwareVer;
        /// <summary>
        /// Номер версии  конфигурации ПЛИС.
        /// </summary>
        public UInt16 AlteraVer;
        /// <summary>
        /// Номер версии структуры LocalSetup.
        /// </summary>
        public UInt16 SetupVer;
        /// <summary>
        /// Номер версии подпрограммы измерений.
        /// </summary>
        public UInt16 MeasureVer;
        /// <summary>
        /// Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public Byte[] Reserved;
    }

    #endregion
}

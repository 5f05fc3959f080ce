using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    /// <summary>
    /// The values are byte-sized, so every function code fits a single byte of a request.
    /// </summary>
    public enum CDMModbusFunction : byte
    {
        Data = 0,
        Indication = 1,
        CDMCR1 = 2,
        CDMCR2 = 3,
        CDMCR3 = 4,
    }
    
    /// <summary>
    /// Several of these counts match SizeConst values written out as literals elsewhere. For
    /// example, MaximumPDChannels (45) matches the 45-element arrays in CDM45, and
    /// MaxMeasurementsPerDay (50) matches MeasurementsInfo. Changing one does not change the
    /// others.
    /// </summary>
    internal static class Consts
    {
        /// <summary>
        /// Источников сигнала для фильтра
        /// </summary>
        public const int FiltersSources = 5;

        /// <summary>
        /// Фильтров одновременно
        /// </summary>
        public const int MaxFilters = 16;

        /// <summary>
        /// Уровней фильтрации
        /// </summary>
        public const int MaxFilterLevels = 6;
        public const int MaxFilterLevelsAdd = 2;

        /// <summary>
        /// Максимальное количество АЦП ЧР
        /// </summary>
        public const int MaxADCPDChannels = 6;

        /// <summary>
        /// Максимальное количество элементов схемы соединения
        /// </summary>
        public const int MaxSchemeElements = 80;

        /// <summary>
        /// Количество USART на плате
        /// </summary>
        public const int BOARD_USART_CNT = 2;
        /// <summary>
        /// Максимальное количество измерений в день
        /// </summary>
        public const int MaxMeasurementsPerDay = 50;

        /// <summary>
        /// Кол-во типов ЧР (0 - при подаче напряжения, 1 - низкий градиент, 2 - максимальный градиент)
        /// </summary>
        public const int PDTypes = 3;

        /// <summary>
        /// Индекс типа скачка (же, как и для аварий) для 110кВ 
        /// </summary>
        public const int JumpIndex110 = 0;

        /// <summary>
        /// Индекс типа скачка (же, как и для аварий) для 330кВ 
        /// </summary>
        public const int JumpIndex330 = 1;

        /// <summary>
        /// Индекс типа тренда - 30 дней в 365
        /// </summary>
        public const int TrendIndex30365 = 0;

        /// <summary>
        /// Индекс типа тренда - 10 из 30 дней
        /// </summary>
        public const int TrendIndex1030 = 1;

        /// <summary>
        /// Индекс типа тренда - 10 дней в 365
        /// </summary>
        public const int TrendIndex10365 = 2;

        /// <summary>
        /// Максимальное количество предельных значений для выявления аварий и тенденций
        /// </summary>
        public const int MaxLimit = 6;

        /// <summary>
        /// Макс количество пороговых значений для ЧР
        /// </summary>
        public const int MaxPDLimits = 2;

        /// <summary>
        /// Максимальное количество обнаруживаемых дефектов
        /// </summary>
        public const int MaxDefects = 4;

        /// <summary>
        /// Максимальное количество отслеживаемых скоростей движения ИИ
        /// </summary>
        public const int MaxSpeedLimit = 2;

        /// <summary>
        /// Максимальное количество каналов ЧР
        /// </summary>
        public const int MaximumPDChannels = 45;

        /// <summary>
        /// Максимальное количество измерительных блоков на устройстве
        /// </summary>
        public const int MaxMeasureBlock = 5;

        /// <summary>
        /// Количество каналов температуры
        /// </summary>
        public const int TemperatureChannels = 4;

        /// <summary>
        /// Количество каналов влажности
        /// </summary>
        public const int HumidityChannels = 1;

        /// <summary>
        /// количество окон прореживания локализации
        /// </summary>
        public const int MaxWindows = 2;
    }

    /// <summary>
    /// The first member's name is the Cyrillic letter А, not the Latin A. Enum.Parse or nameof with
    /// a Latin "A" will not find it. The values run from 0 to 5 in the order shown, and CHPhase
    /// fields store these numbers.
    /// </summary>
    public enum eCHPhase
    {
        А = 0,
        B,
        C,
        AB,
        AC,
        BC,
    }

    /// <summary>
    /// Параметры порта USART
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct sam_usart_opt_t
    {
        public uint baudrate;
        public uint char_length;
        public uint parity_type;
        public uint stop_bits;
        public uint channel_mode;
        public uint irda_filter;
    }

    /// <summary>
    /// Описание параметров фильтра
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAFilterSetup
    {
        /// <summary>
        /// Тип фильтра
        /// </summary>
        public byte FilterType;
        /// <summary>
        /// Коэффициент тонкой настройки
        /// </summary>
        public byte DCGain;
        /// <summary>
        /// Коэффициенты фильтра
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public ushort[] AFilterCoeff;
    }


    /// <summary>
    /// Описание фильтров ЧР для всех каналов
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCDMFilterSetup
    {
        /// <summary>
        /// Параметры фильтров для каналов
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaximumPDChannels)]
        public stChPDFilterSetup[] Filters;

        /// <summary>
        /// Параметры фильтров
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxFilters)]
        public stPDFilterSetup[] FilterParams;
    }

    /// <summary>
    /// Описание параметров кабеля
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCableSetupInfo
    {
        /// <summary>
        /// Длина кабеля (в м)
        /// </summary>
        public ushort CableLenth;

        /// <summary>
        /// Коэффициент усиления дефектоскопа. 
        /// Ku = -9.125 + 0.27*(n-16), 
        /// где n - коэффициент усиления аналоговой платы
        /// </summary>
        public ushort Ku;

        /// <summary>
        /// Длина сигнала дефектоскопа - 100, 1000, 2000, 3000
        /// </summary>
        public uint SignalLen;

        /// <summary>
        /// Тип синхронизации дефектоскопа. 
        /// 0 - внутренняя, 1 - внешняя, 2 - ручная
        /// </summary>
        public byte SyncType;

        /// <summary>
        /// Время задержки считывания кадра. Время = ReadDelay * 12. Устройство не берет данные в это время.
        /// </summary>
        public byte ReadDelay;
        /// <summary>
        /// The three bytes SyncType, ReadDelay and RefON fill offsets 8..10. Adding a fourth byte
        /// here would consume the pad byte without moving Reserved.
        /// </summary>
        public byte RefON;

        /// <summary>
        /// Резерв для выравнивания структуры на WORD
        /// </summary>
        public uint Reserved;

    }

    /// <summary>
    /// Two 5-element ushort arrays give 20 bytes with no padding. An element indexes Sources and
    /// EnabledFilters in parallel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDFilterSetup
    {
        /// <summary>
        /// Источники сигнала
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.FiltersSources)]
        public ushort[] Sources;
        /// <summary>
        /// -1 - не разрешен
        /// 0..15 - номер фильтра
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.FiltersSources)]
        public ushort[] EnabledFilters;
    }

    /// <summary>
    /// Описание разрешения каналов и их кабелей
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelPDParam
    {
        /// <summary>
        /// Состояние фильтра (вкл/выкл)
        /// </summary>
        public byte On;

        /// <summary>
        /// Тип измерения. 0 - без выработки информации по каналу,
        /// 1 - измерения по высокому 
        /// 2 - низкому градиенту, 3 - с выработкой тенд з выходов по превышению макс PDI
        /// </summary>
        public byte MeasType;

        /// <summary>Состояние канала</summary>
        public ushort State;

        /// <summary>
        /// Флаг наличия аварии
        /// Bit0 - превышение порога 2,
        /// Bit1 - превышение порога 1,
        /// Bit2-3 - неиспользованы,
        /// Bit4 - превышен лимит 
        /// Bit6-7 - не используются
        /// Bit8 - Bit4 - признак активности дефекта 1-4
        /// Bit12 - Bit15 - тип дефекта
        /// </summary>
        public ushort AlarmStatus;

        /// <summary>
        /// Фаза канала (A, B, C, AB, AC, BC)
        /// </summary>
        public ushort CHPhase;

        /// <summary>
        /// Чувствительность канала (для канала с типом измерения = 2 - высокое значение целое число
        /// для канала с типом измерения = 3  - низкое значение целое число)
        /// </summary>
        public float ChannelSensitivity;

        /// <summary>Номинальное напряжение (кВ)</summary>
        public float RatedVoltage;

        /// <summary>
        /// Мощности сигналов ЧР. Каждое число содержит 8 5-ти разрядных Packed-BCD чисел.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] P;

        /// <summary>Q02 (мВ)</summary>
        public float Q02mV;
        /// <summary>Q02 (мВ) для положительной полуволны</summary>
        public float Q02mV_Pos;
        /// <summary>Q02 (мВ) для отрицательной полуволны</summary>
        public float Q02mV_Neg;

        /// <summary>PDI</summary>
        public float PDI;

        /// <summary>PDI для положительной полуволны</summary>
        public float PDI_Pos;

        /// <summary>PDI для отрицательной полуволны</summary>
        public float PDI_Neg;

        /// <summary>Суммарная интенсивность ЧР (ПЗЧ - PDI) за все измерения</summary>
        public uint SumPDAmpl;

        /// <summary>Суммарная интенсивность (ПЗЧ - PDI) ЧР, положительной полуволны синусоиды</summary>
        public uint SumPDPlus;

        /// <summary>Суммарная интенсивность (ПЗЧ - PDI) ЧР, отрицательной полуволны синусоиды</summary>
        public uint SumPDMinus;

        /// <summary>Время измерения Q</summary>
        public ushort Q02_t;

        /// <summary>Задержка устройства при измерении Q</summary>
        public ushort Q02_j;

        /// <summary>Время измерения PDI</summary>
        public ushort PDI_t;

        /// <summary>Задержка устройства при измерении PDI</summary>
        public ushort PDI_j;

        #region TRIGGERS
        /// <summary>
        /// Макимальное значение счетчика срабатывания по емкости канала
        /// </summary>
        public ushort MaxTrigger;

        /// <summary>
        /// Минимальноа значение счетчика срабатывания по емкости
        /// </summary>
        public ushort MinTrigger;
        #endregion

        #region PRPD
        /// <summary>
        /// Количество усреднений профилограммы для канала
        /// </summary>
        public uint PRPDAvgs;
        /// <summary>
        /// Максимальное напряжение профилограммы PRPD
        /// </summary>
        public float MaxVoltage;
        /// <summary>
        /// Коэффициент для напряжения: V = N * Coeff, mV
        /// </summary>
        public float Coeff;
        /// <summary>
        /// Сдвиг таблицы PRPD в упакованном блоке
        /// </summary>
        public uint PackedTableShift;
        /// <summary>
        /// Размер таблицы в упакованном блоке
        /// </summary>
        public uint PackedTableSize;
        /// <summary>
        /// Сдвиг исходной таблицы в упакованном блоке
        /// </summary>
        public uint PackedSourceShift;
        /// <summary>
        /// Разер исходной таблицы в упакованном блоке
        /// </summary>
        public uint PackedSourceSize;
        /// <summary>
        /// Количество блоков, которые нужно будет прочитать для получения всей TDR-инфорации
        /// </summary>
        public ushort TDRBlocks;
        /// <summary>
        /// Резерв
        /// </summary>
        public ushort TDRReserved;
        /// <summary>
        /// Сдвиг частотной таблицы в упакованном блоке
        /// </summary>
        public uint PackedFreqTableShift;
        /// <summary>
        /// Размер частотной таблицы в упакованном блоке
        /// </summary>
        public uint PackedFreqTableSize;

        #endregion

        /// <summary>
        /// Four (Consts.MaxDefects) entries of stDefect at 20 bytes each take 80 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxDefects)]
        public stDefect[] Defect;

        /// <summary>
        /// Частота фильтра
        /// </summary>
        public ushort FIRFreq1;
        /// <summary>
        /// Частота фильтра 2
        /// </summary>
        public ushort FIRFreq2;
        /// <summary>
        /// Тпи фильтра
        /// </summary>
        public ushort FIRType;
        /// <summary>
        /// Ток утечки изоляции
        /// </summary>
        public ushort ShieldCurrent;

        /// <summary>
        /// Включение алгоритма детектирования при отсутсвии напряжения
        /// </summary>
        public byte NoBusVoltage;

        /// <summary>
        /// Резерв для выравнивания структуры на WORD
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 43)]
        public byte[] Reserved;

    }
}

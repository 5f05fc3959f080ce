using JalvaRel.Data.R2200;
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.R2200
{
    /// <summary>
    /// These constants feed the SizeConst values below. Changing one changes the binary size of
    /// every record that uses it.
    /// </summary>
    internal static class Consts
    {
        public const int MaxDefects = 16;
        public const int MaxPDChannels = 9;
        public const int NoiseChsCount = 1;
        public const int MaxSpeedLimit = 2;
        public const int MaxLimit = 6;
        public const int FiltersCount = 4;
        public const int AmplitudeFilters = 4;
        public const int PolarityFilters = 2;
        public const int TOAFilters = 2;
        public const int RefChsCount = 2;
        public const int CountSumChan = 3;

        public const int maxLengStrNameSens = 10;
        public const int Default_Sens = 14;
        public const int MaxCountDefsSens = 15;
        public const int MaxCountsInputsSens = 18;
        public const int MaxCountsSens = 33;
        public const int MaxStrLenEnterpriseD = 13;
        public const int MaxStrLenObjectD = 10;
        public const int MaxStrLenShemeD = 12;
    }

    /// <summary>
    /// With Pack = 4, the byte FromChannel is followed by 3 padding bytes before
    /// ChannelSensitivity, and the ushort Q02 by 2 bytes before Q02mV.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDParameters
    {
        public byte FromChannel;
        public float ChannelSensitivity;
        public UInt16 Q02;              // Сумма зарядов 
        public float Q02mV;             // Q02 в единицах измерения напряжения [мВ]
        public float Q02Plus;           // Положительные разряды
        public float Q02Minus;          // Отрицательные разряды
        public uint PDI;                // Индекс ЧР пФ
        public uint PDIPlus;            // Положительный ИЧР пФ
        public uint PDIMinus;           // Отрицательный ИЧР пФ
        public uint SumPDAmpl;          // Суммарный уровень ЧР (с учетом сдвигов)
        public uint SumPDPlus;          // Суммарный уровень положительных ЧР (с учетом сдвигов)
        public uint SumPDMinus;         // Суммарный уровень отрицательных ЧР (с учетом сдвигов)
        public UInt16 PDI_t;            // Длительность индекса ЧР
        public UInt16 PDI_j;            // Плотность фронтов ЧР 1/мкс
        public UInt16 Q02_t;            // Длительность зарядов
        public UInt16 Q02_j;            // Плотность фронтов ЧР 1/мкс
        public byte Separations;        // ЧР/Разделение (число разделений)
        public byte State;              // Состояние
        public UInt16 AlarmStatus;      // Статус аварии: авария/предупреждение различных типов
        /// <summary>
        /// P must hold exactly Consts.MaxLimit (6) elements when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxLimit)]
        public UInt32[] P;              // Пороги
        public uint MatrixLen;          //Длина матрицы гистограмм
        public UInt16 MatrixType;       //Тип матрицы гистограмм
        public UInt16 NumberOfPeriods;  // Количество циклов
        public uint Error;              // Ошибка
        public UInt16 NoiseLevel;       //Уровень помех
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public byte[] Reserved;

    }

    /// <summary>
    /// Many byte fields sit between wider ones. Padding depends on the exact order, so keep fields
    /// in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelSetupInfo
    {
        public byte On;                 // Включен ли канал
        public byte OnCalibr;           // Включен ли канал калибратра
        public float ChannelSensitivity;// Чувствительность для калибровки
        public byte PDMaxWidth;         // Максимальная ширина ЧР (3-255 мкС)
        public byte PDIntervalTime;     // Время, в течение которого срабатывает детектор ЧР, мкС
        public byte ThirtyPercentsLevel;// Уровень 30% на момент калибровки/чувствительности
        public byte TenPercentsLevel;   // Уровень 10% на момент калибровки/чувствительности
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxLimit)]
        public uint[] P;                // Пороги
        public byte CHPhase;            // Фаза подводимого напряжения для синхронизации
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.FiltersCount)]
        public UInt16[] Filter;             // Фильтры для измерения ЧР (0-100, 100-300, 300-1500, уровень)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.PolarityFilters)]
        public UInt16[] FallingPOL;         // Использовать ли спадающий фронт для определения полярности(верхний 70%, нижний 30%)
        /// <summary>
        /// Source holds a literal 12 entries, not a constant from Consts. AmplitudeShift,
        /// ThirtyPercents and TOADelay each hold 4.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public UInt16[] Source;                // Уровень фильтрации при определении полярности и угла проявления входного ЧР, в %
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] AmplitudeShift;            // Смещение измеряемого уровня в % для соснтробанков
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] ThirtyPercents;          // Режим 30/10 0 - 10/30 1 - 30/10
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] TOADelay;              // Задержка начала измерения в нс (с учетом задержки в кабеле)
        public UInt16 NumSens;             // Номер датчика относительно банка(3AЧP)
        public byte InstallPlace;           // Место инсталляции
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.TOAFilters)]
        public byte[] TypeFTOA;                 // Тип TOA
        public byte NumRatedVoltage;              // Номер номинального напряжения
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Reserved;

    }

    /// <summary>
    /// The ulong PDI is aligned to 4, not 8, because of Pack = 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCurrentChParams
    {
        public ulong        PDI;                // Индекс ЧР пФ
        public float        Q02mV;              // Q02 в единицах измерения напряжения [мВ]
        public uint  SumPDPlus;          // Суммарный уровень положительных ЧР (с учетом сдвигов)
        public uint  SumPDMinus;         // Суммарный уровень отрицательных ЧР (с учетом сдвигов)
        public uint  SumSource1;         // Суммарный уровень фильтрированных ЧР первым фильтром (0.1-0.3)
        public uint  SumSource2;         // Суммарный уровень фильтрированных ЧР вторым фильтром (0.3-1.5)
        public float        ChannelSensitivity;// Чувствительность для калибровки  
        public byte         State;              // Состояние
        public byte         AlarmFlag;          // Флаг аварии по каналу
        public byte         Visible;            // Видимость
        public uint RFMDiag;            // Диагностика РФМ
    }

    /// <summary>
    /// Params must hold exactly Consts.MaxPDChannels (9) elements. State is private but is still
    /// marshalled after the array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCurrentParams
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxPDChannels)]
        public stCurrentChParams[] Params;
        byte State;
    }

    /// <summary>
    /// With Pack = 4 the layout is: two bytes, padding to 4, two floats, then 8 reserved bytes, for
    /// 20 bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDefect
    {
        public byte DefectID;
        public byte Channel;
        public float DefectIntensity;
        public float DefectProbality;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserv;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParamDiagFiltr
    {
        public byte CalcType;
        public byte MinCountPercent;
        public byte GroupCountPercent;
        public byte MinPowerPercent;
        public byte MinAvgPowerPercent;
        public byte MaxPowerPercent;
    }

    /// <summary>
    /// The const members take no space in the record. Only instance fields are marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParamsRFM
    {
        public const int MaxCountPulseRFM = 65536;
        public const int MinSizePulseRFM = 256;
        public const int MaxSizePulseRFM = 8192;
        /// <summary>
        /// SizeBlock is 1048576 bytes, which is 1024 * 1024.
        /// </summary>
        public const int SizeBlock = 1048576;
        public const int MaxCountBlockZipRFM = 33;

        public uint CountRFM;
        public Int16 SizeRFM;
        /// <summary>
        /// BlockRFMLen and TypeBlock must each hold MaxCountBlockZipRFM (33) elements, one slot per
        /// possible block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxCountBlockZipRFM)]
        public int[]  BlockRFMLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxCountBlockZipRFM)]
        public byte[] TypeBlock;
        /// <summary>
        /// CountBlocks is a byte, so at most 255 could be stated, but the arrays above have only 33
        /// slots.
        /// </summary>
        public byte CountBlocks;

        public byte CountSin;
        public float LK;
        public float KU;
        public Int32 KoefUsil;

        public float BegShiftDbKu;
        public UInt16 Porog;
        public float ChannelSensitivity;
        public byte NumChan;
        public float Freq;
        public byte TypeSync;
        public UInt16 PhShift;
        public byte CHPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 127)]
        public byte[] Reserv;
        /// <summary>
        /// CRC is the last field, so it follows all data and reserved bytes in the layout.
        /// </summary>
        public UInt16 CRC;
    }

    /// <summary>
    /// Names are fixed 10-byte slots for 33 sensors: 10 * 33 = 330 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSensors
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.maxLengStrNameSens * Consts.MaxCountsSens)]
        public byte[] Name;
        public UInt16 CountSens;
    }
}

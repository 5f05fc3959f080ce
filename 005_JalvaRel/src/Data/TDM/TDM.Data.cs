/*
 * Declares binary record layouts for pulse streams, per-channel PD parameters, averaged
 * phase-resolved tables, defects, oil readings and filter setup, all as sequential structs for
 * Marshal-based conversion. Pack = 1 on the pulse records removes padding, while Pack = 4 on the
 * other structs inserts padding before 4- and 8-byte fields, so offsets follow from field order,
 * types and ByValArray lengths. Enum-typed fields take their underlying type's size. Nested struct
 * arrays, such as the six entries in stAvgPDTables, are laid out back to back, so resizing an
 * inner struct shifts every later offset in the outer one.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// The codes are byte-sized with implicit values Undefined 0, HF 1, UHF 2, TEV 3 and AC 4, so a
    /// zeroed field reads as Undefined.
    /// </summary>
    public enum DeviceMode : byte
    {
        Undefined,
        /// <summary>
        /// Работа с ВЧ датчиком
        /// </summary>
        HF,
        /// <summary>
        /// Работа с УВЧ датчиком
        /// </summary>
        UHF,
        TEV,
        AC,
    }

    /// <summary>
    /// Pack = 1 gives 11 bytes: the three headers at 0, 2 and 4, Version at 6, and Count at 7,
    /// where it is left unaligned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stPulsePack
    {
        public UInt16 Header1;
        public UInt16 Header2;
        public UInt16 Header3;
        public byte Version;
        public Int32 Count;
    }

    /// <summary>
    /// The record is nine bytes: Toa at 0 and the signed ToaOffset at 8, with no trailing padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stSixPack
    {
        public double Toa;
        public SByte ToaOffset;
    }

    /// <summary>
    /// The record is 21 bytes with no padding: TimeDelay 0, Amp 4, Freq 6, Duration 10, PDChannel
    /// 14, Polarity 16, THF 17 and TUHF 19.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stShortPulse
    {
        public float TimeDelay;
        public Int16 Amp;
        public float Freq;
        public float Duration;
        public UInt16 PDChannel;
        public byte Polarity;
        public UInt16 THF;
        public UInt16 TUHF;
    }
    
    /// <summary>
    /// Pack = 4 caps the alignment of the doubles at 4, giving SinCount 0, IsNegative 2, one
    /// padding byte, Amp 4 and Phase 12, for 20 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stBriefPulse
    {
        public UInt16 SinCount;
        public byte IsNegative;
        public double Amp;
        public double Phase;
    }

    /// <summary>
    /// The marshalled size is 124 bytes. FromChannel is two bytes, so two padding bytes place
    /// ChannelSensitivity at 4, and the six thresholds in P span 60–83.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDParameters
    {
        public UInt16 FromChannel;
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
        public UInt16 State;              // Состояние
        public UInt16 AlarmStatus;      // Статус аварии: авария/предупреждение различных типов
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] P;              // Пороги
        public UInt16 NumberOfPeriods;  // Количество циклов
        public UInt16 CHPhase;            // Фаза подводимого напряжения для синхронизации по I каналу
        public float RatedVoltage;        // Номинальное напряжение объекта измерения
        public UInt16 Coeff;              // Коэффициент для масштабирования данных РМФ
        public UInt16 PDSource;           // Источник определения по уровню / по индексу
        public UInt16 dBBase;             // Порог шумоподавления приемника
        public UInt16 HFTrigger;          // Режим работы с HF
        public UInt16 UHFTrigger;         // Режим работы с UHF
        /// <summary>
        /// Empty occupies bytes 102–103, which places Energy at 104 and Reserved at 108–123.
        /// </summary>
        public UInt16 Empty;              // выравнивание UHF == 283   RFM_UHF_Channel == 284 REALY
        public float Energy;             // Энергия сигнала ч.р.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserved;
    }

    /// <summary>
    /// Eight single bytes sit at offsets 0–7 with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMonitorDataAdditionlal
    {
        public byte Devider;
        public byte Sequence;
        public byte R0;
        public byte R1;
        public byte R11;
        public byte R12;
        public byte R13;
        public byte R14;
    }

    /// <summary>
    /// The size of the MeasurementType field comes from its enum's underlying type, and the three
    /// bytes follow it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMonitorDataAdditionlalChannel
    {
        public MeasurementType MeasurementType;
        public byte R12;
        public byte R13;
        public byte R14;
    }

    /// <summary>
    /// The item is four bytes: X at 0 and Y at 1, each limited to 0–255, and Count at 2, limited to
    /// 65535.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMatrixItem
    {
        public byte X;
        public byte Y;
        public ushort Count;
    }

    /// <summary>
    /// The entry is 68 bytes: On 0, MeasType 1, two padding bytes, eleven 4-byte values at 4–47 and
    /// Reserved 48–67. This size is the stride of PDTableParam in stAvgPDTables.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAvgPDTableParam
    {
        public byte On;
        public byte MeasType;
        public uint PRPDAvgs;
        public uint PRPDPackedSize;
        public float Q02mV;
        public float PDI;
        public float Amplitude;
        public float Energy;
        public float Max;
        public float Min;
        public float Q02mV_Pos;
        public float Q02mV_Neg;
        public uint PRPDAvgsOriginal;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
    }

    /// <summary>
    /// The table set is 488 bytes: six date and time bytes at 0–5, three ushorts at 6–11,
    /// TableSecScale 12, six 68-byte entries at 16–423, Frequency 424 and Reserved 428–487.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAvgPDTables
    {
        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;
        public byte Sec;
        public ushort PRPDTableAmplResolution;
        public ushort PRPDTablePhaseResolution;
        public ushort PackType;
        public uint TableSecScale;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public stAvgPDTableParam[] PDTableParam;
        public float Frequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public byte[] Reserved;
    }

    /// <summary>
    /// The defect record is 20 bytes: DefectID 0, Channel 1, two padding bytes, DefectIntensity 4,
    /// DefectProbality 8 and Reserv 12–19.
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
    
    /// <summary>
    /// The field order, types and array lengths match stOilParameters in the OVMV2 namespace, so
    /// both structs marshal to identical bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stOilParameters
    {
        public byte Day; //0
        public byte Month; //1
        public byte Year; //2
        public byte Hour; //3
        public byte Min; //4

        /// <summary>
        /// Gases has 32 float slots and GasesUnit has 32 bytes, while each status word that follows
        /// is 32 bits wide.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public float[] Gases; //5

        /// <summary>
        /// Включенные датчики.
        /// </summary>
        public uint GasesEnabled; //37
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] GasesUnit; //41

        /// <summary>
        /// Состояние предупреждения.
        /// </summary>
        public uint GasesWarningStatus; //73
        /// <summary>
        /// Состояние аварии.
        /// </summary>
        public uint GasesAlarmStatus; //77
        /// <summary>
        /// Статус трендов.
        /// </summary>
        public uint GasesTrendStatus; //81

        public float OilTemp; //85
        public float OilPressure; //89
        public int DeviceType; //93
        public uint DeviceStatus; //97
        public uint DeviceRelay; //101
        public uint DeviceError; //105

        public float AmbientTemp; //109
        public float NormalTemp; //113

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        public byte[] Reserved; //117
        // 173
    }

    /// <summary>
    /// The field order, element types and array lengths match stPDFilterSetup in the OVMV2
    /// namespace. The three arrays lie back to back, and each starts on its element's natural
    /// alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDFilterSetup
    {
        //0
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] FilterSettings; //UInt16
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt32[] FilterParam; //UInt32
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] FilterParamAdd; //4*2=8
        //28
    }
}

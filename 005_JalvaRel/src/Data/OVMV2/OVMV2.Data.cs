using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVMV2
{
    /// <summary>
    /// Fields are read in declaration order with Pack = 4, so every field wider than a byte starts
    /// on a multiple of its size, up to 4. Reordering or retyping a field moves every field after
    /// it.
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
        /// ByValArray fields are inlined into the record, so this array must hold exactly SizeConst
        /// (32) elements when the struct is marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public float[] Gases; //5
        /// <summary>
        /// One uint per gas field gives up to 32 per-gas flags, matching the 32 entries in Gases.
        /// </summary>
        public uint GasesEnabled; //37
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] GasesUnit; //41
        public uint GasesWarningStatus; //73
        public uint GasesAlarmStatus; //77
        public uint GasesTrendStatus; //81

        public float OilTemp; //85
        public float OilPressure; //89
        /// <summary>
        /// This is an int, not an enum, so any device code coming off the wire is kept as it
        /// stands.
        /// </summary>
        public int DeviceType; //93
        public uint DeviceStatus; //97
        public uint DeviceRelay; //101
        public uint DeviceError; //105

        public float AmbientTemp; //109
        public float NormalTemp; //113

        /// <summary>
        /// The Reserved length keeps the record at a fixed total size. Resize it to match if a
        /// field is added above.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        public byte[] Reserved; //117
        // 173
    }

    /// <summary>
    /// The arrays must hold 6, 6 and 2 elements, because each SizeConst is inlined into the fixed
    /// layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDFilterSetup
    {
        //0
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ushort[] FilterSettings; //UInt16
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] FilterParam; //UInt32
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] FilterParamAdd; //4*2=8
        //28
    }

    /// <summary>
    /// Byte fields such as KT, Trend and Temperature sit between ushort and float fields. With Pack
    /// = 4 the later fields are realigned, so insert new fields only where the layout allows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stTransformerSideParameters
    {
        /// <summary>
        /// The three-element arrays here and below hold one value per phase slot. All of them must
        /// have exactly 3 elements when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] SourceAmplitude;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] PhaseAmplitude;


        public ushort Gamma; //12
        public ushort GammaPhase; //14

        public byte KT; //16
        public byte AlarmStatus; //17

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] RemainingLife; //18
        public byte DefectCode; //24
        /// <summary>
        /// This field is signed, unlike its ushort neighbours, so negative shifts survive the round
        /// trip.
        /// </summary>
        public short ChPhaseShift; //25
        public byte Trend; //27
        public byte KTPhase; //28
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] SignalPhase; //29
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] SourcePhase; //35

        public float Frequency; //41
        public byte Temperature; //45

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] C; //46
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public short[] tg; //52
        public ushort ExternalSyncShift; //58

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] VoltageAmplitude; //60
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] VoltagePhase; //66
        public ushort VoltageGamma; //72
        public ushort VoltageGammaPhase; //74

        //1-6 частотные диапазоны фильтра
        //7-9 амплитуда подключаемых датчиков
        //10 - 12  фазы подключаемых датчиков
        //13 - ЧАСТОТА ОПОРНАЯ
        //14 - ЭКВ. ЧАСТОТА ОПОРНОЙ
        //15 - коэффициент трансформации в ПК (амплитудный)
        //16 - коэффициент трансформации в ПК (фазовый)
        //109 -проводимость
        //17 - статус амп. тревоги
        //18 - статус фаз. тревоги
        //110 - долг. остаточного ресурса
        //111 - код дефекта
        //112 - сдвиг хан-в
        //113 - тренд
        //114 - добротность изол.
        //22-35 -тангенс дельта
        //36-39 -суммарный ресурс
        //40 - коэф. трансформации предельный при котором трансформатор выходит из строя
        //41 - фаза трансформации предельная при которой трансформатор выходит из строя
        //42 - подключенные порты АС (по 1 биту на порт от 0 до 3)
        //43 -фаза сигнала (в 21 раз больше чем показано САМ)
        //44 - фаза подключенного источника (в 21 раз больше чем показано САМ)
        //45 - обрыв / КЗ АС (старший бит 0-обрыв 1-КЗ, звездочка * - диагностика не проводится)
        //46 - сдвиг при смене датчика
        //47 - режим работы

        //50 -амплитуда датчиков на 3-м
        //51 - фаза датчиков на 3-м      
        //52 - коэффициент на 3-м
        //53 - фаза на 3-м
        //54 - обрыв/кз 3-м

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] Reserved; //75
        //123
    }

    /// <summary>
    /// This record uses only 4-byte fields and a byte tail, so no padding appears before Reserved.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stZkParameters
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentAmpl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentToBushingPhase;
        public float NeutralCurrent;
        public float NeutralToCurrentAPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] ZkAmpl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] ZkPhase;
        /// <summary>
        /// The percentages are unsigned integers, unlike the float amplitude and phase arrays
        /// beside them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public uint[] ZkPercent;
        public float CurrentUnn;
        public float CurrentUnnPhase;
        public float Rated_Current;
        public float ActiveLoad;
        public float CurrentChannelShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
        public byte[] Reserved;
    }
}

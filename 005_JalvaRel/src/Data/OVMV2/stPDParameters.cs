using System.Collections;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVMV2
{
    /// <summary>
    /// Sequential layout with Pack = 4 fixes field order and caps alignment at 4 bytes, so doubles
    /// sit on 4-byte boundaries; reordering fields or changing Pack shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        public uint Channels;
        /// <summary>
        /// Only 2 to 4 boards are valid, yet PDBoardVer and PDBoardType hold just two entries.
        /// </summary>
        public uint PDBoards;                // Количество используемых плат PDC1 (2 ÷ 4)
        public uint PDPulses;
        public float Frequency;                  // Частота
        public ushort dBGain;                     // Корректировка усиление ВЧ ДИ (Unused)
        public ushort Divider;                    // Делитель частоты фликер-ШИМ
        public ushort ReadingSinPeriods;          // К-во выводимых на экран периодов синусоиды
        public ushort ADCFreq;                    // Частота АЦП
        public ushort TriggerFreq;                // Частота канала отмечающего КТ
        public ushort PulsesInterval;                // Интервал между позитивным и негативным импульсом (мкс)
        public byte State;                   // Mode to do measuring of overvoltage
        public byte Matrix;                  // Тип матрицы ФНЧ yyy: Y - логического объединения; y- Чебышева; y- Бесселя
        public uint MatrixLen;               // Размер матрицы ФНЧ
        public ushort MatrixType;
        public uint SourceLen;               // Size of source
        public ushort SourceType;                 // Source type to up-load, FILE_FPGADATA or FILE_PROGDATA
        public uint PDWaveLen;               // Длина пакета данных
        public byte MaxPDIChannel;                // Канал с максимальным ЧР-сигналом (UNUSED, Maximum values at Q0 and Q2)
        public byte MaxQ02Channel;                // Канал с максимальным Q0 за время измерений  (magnitude of x-y not suppressed Q0/Q2 )
        /// <summary>
        /// ByValArray arrays must hold exactly SizeConst elements before marshalling to bytes,
        /// otherwise marshalling fails; a default struct has them null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PSpeed;                  // (UNUSED)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PJump;                   // (UNUSED)
        public ushort PhaseShift;                 // (UNUSED)
        public double StartRead1;                 // Только для прецизионного канала
        public double StopRead1;                 // Только для прецизионного канала
        public double StartRead2;                 // Только для прецизионного канала
        public double StopRead2;                 // Только для прецизионного канала
        public uint RealStartTime;           // (UNUSED) Реальноe начало синхронного последовательно в одну минуту
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public stPDFilterSetup[] Filters;                 // (USED in Embedded) Setup Filters on both channels
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public stChPDParameters[] Param;                  // (USED in Embedded)
        public ushort DefaultHFTrigger;           // (UNUSED) Значения по умолчанию
        public ushort DefaultUHFTrigger;          // (UNUSED) Значения по умолчанию
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PDBoardVer;           // (USED in Embedded) Версия платы ПЧР, предыдущая 3.0
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PDBoardType;          // (USED in Embedded) Тип платы ПЧР
        /// <summary>
        /// Reserved2 pads the block to its fixed total size and must keep its 56 bytes even though
        /// nothing reads it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        private byte[] Reserved2;                 // (UNUSED)

        /// <summary>
        /// Each call builds a new BitArray from the four bytes of Channels, so bit i (least
        /// significant byte first) marks channel i enabled; changes to the result never write back
        /// to Channels.
        /// </summary>
        public BitArray IsEnabled => new BitArray(System.BitConverter.GetBytes(Channels));
    }
}

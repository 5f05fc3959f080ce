namespace JalvaRel.Data.AR700Wireless {
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout with Pack = 4 must match the device's binary parameter block; reordering,
    /// retyping or resizing fields shifts every following offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMeasParamsAR700 {
        public byte MeasType; // тип измерений СРМ_
        public byte SelectedChannel; // выбранный канал (0 - GSM, 1 - UMTS, 2 - LTE ...)
        public T_Channel Channel; // Net, Channel, Frequency
        public float Frequency; 	    // Частота опорного сигнала (МГц)
        public ushort SyncType; // тип Sinc-импульсов на периферийном блоке
        public T_UHFFilter UHF_Filter; 	    // Выбор фильтра UHF-тракта   
        public ushort HF_Filter; 		// Выбор фильтра HF-тракта (НЧ поиска сигналов) СР_
        public ushort ACO_Filter1; 	// Ширина полосы приемника в режимах АСО 3M или АСО 1M   (кГц)
        public ushort ACO_Filter2; 	// Ширина полосы приемника в режиме АСО 3000 кГц   (кГц)
        public ushort SensorType; // тип антенны СР_
        public byte Gain; // 	    Усиление сигнала от датчика COP_
        public byte AutoGain; // Автоподстройка усиления сигнала от датчика COP_
        public byte Filter; // Тип фильтра: прием шума или сигнала СР_
        public RfmLen RFMLen_Enum; // код длительности рассчитанных отрезков RFM_Len_enum
        public short RFM_MinAmpl; // Минимально обнаруженное значение амплитуды сигнала (40dBm)
        public short RFM_MaxAmpl; // Максимально обнаруженное значение амплитуды сигнала (10dBm)
        public byte RFM_MinPhase; // Минимально обнаруженное значение фаза сигнала (10degree)
        public byte RFM_MaxPhase; // Максимально обнаруженное значение фаза сигнала (10degree)
        public ushort reserv16;
        /// <summary>
        /// Marshaling expects exactly 5 floats here; the array must hold that many before the
        /// struct is marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        private float[] reservFloat;
        /// <summary>
        /// Likewise exactly 8 values are expected here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private uint[] reserv32;

        /// <summary>
        /// Builds the Filter byte: only bit 0 is used, so the result is 1 for noise reception and 0
        /// for signal reception.
        /// </summary>
        public static byte SetFilter(bool noise) {
            var temp = new BitArray(new bool[] {
                // 0 - прием сигнала, 1 - прием шума.
                noise,
                false, false, false, false, false, false, false
            });

            var result = new byte[1];
            temp.CopyTo(result, 0);

            return result[0];
        }
    }
}

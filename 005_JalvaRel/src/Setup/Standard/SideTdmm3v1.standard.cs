/*
 * Per-side settings image with Pack = 1, 179 bytes and no padding: alarm flags with gamma and Tg
 * thresholds, input, Tg0 and C0 triples, impedance and temperature bytes, STABLE base-line values
 * with stable amplitudes and phases, rated voltage and current, impedance and sync options, and 15
 * reserved bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SideTdmm3v1Struct
    {
        // Включение контроля
        public byte AlarmEnable;

        // КТ тока поглощения
        public byte GammaYellowThresholld;
        public byte GammaRedThresholld;

        // Параметры вычисления ТКЕ
        public byte TCoefficient;
        public byte TrendAlarm;

        public byte Temperature0;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] InputC;
        /// <summary>
        /// Fields with no access modifier are private: this one, B, K, InputVoltage, the two dates
        /// and the rated values. Marshalling still reads and writes them, but other code can't
        /// reach them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        float[] InputCoeff;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public short[] Tg0;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] C0;

        // Данные для нейтрали
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] InputImpedance;
        /// <summary>
        /// Three one-byte fields declared together, in the order minimum, average, maximum.
        /// </summary>
        public byte MinTemperature1, AvgTemperature1, MaxTemperature1;

        /// <summary>
        /// Starts at byte 45, an odd offset; Pack = 1 allows unaligned floats in the native image.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        float[] B;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        float[] K;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        float[] InputVoltage;

        // Входные параметры для базовой лини
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] STABLEDeltaTg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] STABLEDeltaC;
        /// <summary>
        /// These two uints sit at bytes 93 and 97.
        /// </summary>
        uint STABLEDate;
        uint HeatDate;
        public byte STABLETemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public short[] STABLETg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] STABLEC;
        public byte STABLESaved;
        float RatedVoltage;
        float RatedCurrent;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] StablePhaseAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] StableSourceAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] StableSignalPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] StableSourcePhase;
        public byte STABLEAvgCurrent;
        public short TgYellowThresholld;
        public short TgRedThresholld;
        public short TgVariationThresholld;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] ImpedanceValue;
        public byte TemperatureConfig;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] ExtImpedanceValue;
        public byte ExternalSync;
        public byte InputGain;
        public byte GammaMeasurementType;
        /// <summary>
        /// Reserve fills the last 15 bytes, from 164 to 178.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] Reserve;
    }
}

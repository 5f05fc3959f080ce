/*
 * Per-side setup and stored reference values, most of them arrays of MaxBushingCountOnSide = 3
 * entries. With Pack = 4, the mixed byte, ushort and float fields work out to a 212-byte record.
 * Because stGammaSetupInfo embeds this struct, any change here moves every later field there.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stGammaSideSetupInfo
    {
        public byte AlarmEnable;
        public ushort GammaYellowThresholld;
        public ushort GammaRedThresholld;
        public byte TCoefficient;
        public byte TrendAlarm;
        public byte Temperature0;
        /// <summary>
        /// Temperature0 ends at offset 8, so one pad byte puts this ushort array at 10. InputCoeff
        /// then lands at 16 without padding.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] InputC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public float[] InputCoeff;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public short[] Tg0;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] C0;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] InputImpedance;

        public byte MinTemperature1;
        public byte AvgTemperature1;
        public byte MaxTemperature1;
        /// <summary>
        /// The three temperature bytes end at offset 48, so three pad bytes follow and B starts at
        /// 52.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public float[] B;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public float[] K;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public float[] InputVoltage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] STABLEDeltaTg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] STABLEDeltaC;
        public uint STABLEDate;
        public uint HeatDate;
        public byte STABLETemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public byte[] STABLETg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] STABLEC;
        /// <summary>
        /// Private but marshalled: this byte sits at offset 118, and one pad byte follows it before
        /// RatedVoltage at 120.
        /// </summary>
        private byte STABLESaved;
        public float RatedVoltage;
        public float EmptyFloat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] StablePhaseAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] StableSourceAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] StableSignalPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] StableSourcePhase;
        public byte STABLEAvgCurrent;

        /// <summary>
        /// One pad byte after STABLEAvgCurrent at 152 aligns the three threshold shorts to 154, 156
        /// and 158.
        /// </summary>
        public short TgYellowThresholld;
        public short TgRedThresholld;
        public short TgVariationThresholld;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxBushingCountOnSide)] public ushort[] ImpedanseValue;
        public byte TemperatureConfig;
        public byte ExternalSync;
        public float PhaseACoeff;
        public float GammaCoeff;
        public float PhaseShift;
        /// <summary>
        /// Private reserved bytes fill offsets 180 to 211 and end the record.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] private byte[] reserved;
    }
}

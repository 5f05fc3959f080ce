using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// With Pack = 4 the field order fixes the offsets. Rezerv fills the gap so that
    /// ChannelSensitivity starts at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDParameters
    {
        /// <summary>
        /// Only 0, 120 and 240 are expected, in degrees.
        /// </summary>
        public ushort SourcePhaseShift; // 0, 120, 240

        /// <summary>
        /// Уровень шумов {mV}
        /// </summary>
        public byte NoiseLevel; // mV 0 - 10 mV

        /// <summary>
        /// This is padding only: 2 + 1 + 1 bytes bring ChannelSensitivity to a 4-byte boundary.
        /// </summary>
        public byte Rezerv; //выравнивание блока

        /// <summary>
        /// Чувствительность канала {mV}
        /// </summary>
        public float ChannelSensitivity;// Actual sensan mV 0..9999.99 mV

        /// <summary>
        /// pC
        /// </summary>
        public ushort Q02MaxPulse;

        /// <summary>
        /// Q02 в относительных величинах
        /// </summary>
        public ushort Q02; // 0..5000 - Q02 in relation values.  * 100 when transferring

        /// <summary>
        /// Q02 {mV}
        /// </summary>
        public float Q02mV;  //mV

        /// <summary>
        /// The Plus and Minus fields split each value by pulse polarity, in the same units as the
        /// base value.
        /// </summary>
        public float Q02Plus;// - in mV

        public float Q02Minus;// -   in mV

        /// <summary>
        /// Q02 {pC}
        /// </summary>
        public float Q02nC;  // in nC

        /// <summary>
        /// Despite the pC in the summary, the field name and trailing comment give the unit as nC.
        /// </summary>
        public float Q02nCPlus; //   - in nC

        public float Q02nCMinus; // -  in nC

        /// <summary>
        /// PDI
        /// </summary>
        public uint PDI; //{(pC)^2 * PulseCount  }

        /// <summary>
        /// PDI split by polarity, in the same units as PDI.
        /// </summary>
        public uint PDIPlus;

        public uint PDIMinus;

        //      {microvolts * pC }
        public uint SumPDAmpl;

        /// <summary>
        /// SumPD split by polarity.
        /// </summary>
        public uint SumPDPlus;

        public uint SumPDMinus;

        //Parameters for local graph
        public ushort PDI_t;

        /// <summary>
        /// The _t and _j values feed the local graph, as the comment above PDI_t says.
        /// </summary>
        public ushort PDI_j;

        public ushort Q02_t;

        public ushort Q02_j;

        /// <summary>
        /// This is stored as a ushort but the stated range is 0 to 255 degrees.
        /// </summary>
        public ushort CHPhase; //0 - 255 Degree

        /// <summary>
        /// State and alarm words come from the device; their bit meanings are not defined here.
        /// </summary>
        public ushort State;

        public ushort AlarmStatus;

        ////Channel Parameters 
        /// <summary>
        /// Период
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] P; // in ms  From 0 to 4000 ms  32000

        /// <summary>
        /// The stated capacity is 65536.
        /// </summary>
        public uint MatrixLen; //Lens in Pulses x 2 x P  65536

        /// <summary>
        /// Per the trailing comment, this selects a 10 by 10 matrix, normal or absolute.
        /// </summary>
        public ushort MatrixType; //1 10 x10 2/5  normal or absolute

        /// <summary>
        /// Количество периодов для расчета матрицы
        /// </summary>
        public ushort NumberOfPeriods; //Количество периодов для расчета матрицы

        /// <summary>
        /// 0 means calculated automatically, 1 means set manually.
        /// </summary>
        public ushort DefectDetectionMethod;//0 autocalculate, 1 manyal

        /// <summary>
        /// The phase is scaled over the short range: 0 maps to 0 degrees and 32767 maps to 180
        /// degrees, so 16384 is about 90 degrees.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public short[] ProbablyDefectPlace; //Where is defect!!!  0 - at 0 degrapós, 32767 - 180 degrás

        /// <summary>
        /// These are single-byte flags and shifts placed before the aligned uint array.
        /// </summary>
        public byte IsOff;

        public byte ChPhShift;

        /// <summary>
        /// Like PpC in stChannelSetupInfo, this always holds two values.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] PpC;
    }
}

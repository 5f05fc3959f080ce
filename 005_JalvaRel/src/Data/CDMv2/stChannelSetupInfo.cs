/*
 * Mirrors one channel's setup record as a fixed binary layout that Marshal copies field by field
 * in declaration order. Pack = 4 aligns each field to the smaller of its own size and 4 bytes.
 * Field order, field types and every SizeConst together decide the byte offsets, so they must stay
 * in step with whatever reads or writes the same bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stChannelSetupInfo
    {
        public byte On;
        public byte OnCalibr;
        /// <summary>
        /// Starts at offset 4, not 2, because two pad bytes after OnCalibr put the float on a
        /// 4-byte boundary.
        /// </summary>
        public float ChannelSensitivity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public uint[] P;
        public eCHPhase CHPhase;
        public ushort NumSens;
        public byte SensorID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public short[] dBAmplThreshold;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public ushort[] dBEnrgyThreshold;
        public byte SensorType;
        public short CalcPDILimit;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public float[] FixedTrigger;
        public stCableSetupInfo CableParameters;
        public float RatedVoltage;
        public byte BusNo;
        public ushort SchemeElement;
        public byte SaveTDR;
        public byte ChannelMeasureGroup;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public uint[] PpC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public ushort[] FreqLimts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public ushort[] DurationLimts;
        public byte EnableFreqFiltering;
        public byte ForFreeUse;
        public ushort ChNoiseLevel;
        public float C1;
        public float C3;
        public float Cd;
        public byte RM8;
        public byte RM3;
        public stAFilterSetup FilterSetup;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] Reserved;
    }
}

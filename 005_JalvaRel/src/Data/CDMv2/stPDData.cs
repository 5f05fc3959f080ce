/*
 * Holds a measurement header as a sequential Pack = 4 layout for marshalling. It contains time
 * stamps, table resolutions, several type-and-length field pairs and a fixed array of per-channel
 * parameters sized by Consts.MaximumPDChannels.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stPDData
    {
        public StDateTime StartTime;
        public StDateTime EndTime;
        public ushort PRPDTableAmplResolution;
        public ushort PRPDTablePhaseResolution;
        public ushort State;
        public ushort Matrix;
        public float Frequency;
        public ushort SumPRPDType;
        public uint SumPRPDLen;
        public ushort SourceType;
        public uint SourceLen;
        /// <summary>
        /// PSpeed and PJump use the same Consts.MaxSpeedLimit length as the matching arrays in
        /// stPDSetupInfo, so both structs shift together if that constant changes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)] public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)] public ushort[] PJump;
        public ushort PhaseShift;
        public ushort ADCFreq;
        public ushort TriggerFreq;
        public ushort PulsesInterval;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaximumPDChannels)]
        public stChannelPDParam[] PDTableParam;

        public uint PDWaveLen;
        public uint MatrixLen;
        public ushort MatrixType;
        public ushort PackType;
        public ushort PDPulses;
        /// <summary> Тип СЧР </summary>
        public ushort SumPRPDFreqType;
        /// <summary> Длина СЧР </summary>
        public uint SumPRPDFreqLen;

        public ushort SumPRPDSecSaved;
        public ushort FreqTableResolution;
        public ushort FreqTablePhaseResolution;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public uint[] Channels;
        public byte MaxPDIChannel;
        public byte MaxQ02Channel;
        public ushort AlarmStatus;
        public short GPSPhaseShift;
        public ushort CoaxCableLen;
        public ushort GPS_pps_to_start;
        /// <summary>
        /// The trailing reserved bytes count in the marshalled size. Resizing them moves nothing
        /// before them but changes the total record length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 98)] public byte[] Reserved;
    }
}

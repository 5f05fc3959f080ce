/*
 * Fixed 32-byte record: two ushorts, two bytes, eight ushorts at offsets 6 to 21, two bytes at 22
 * and 23, three ushorts and 2 reserved bytes. Every field is naturally aligned, so no padding is
 * inserted.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stTDRParameters
    {
        public ushort TDRSaveMode;
        public ushort TDRPeriods;
        public byte TDRStartMode;
        public byte TDRChannel;
        public ushort PlusPulsesAmplFrom;
        public ushort PlusPulsesAmplTo;
        public ushort PlusPulsesPhaseFrom;
        public ushort PlusPulsesPhaseTo;
        public ushort MinusPulsesAmplFrom;
        public ushort MinusPulsesAmplTo;
        public ushort MinusPulsesPhaseFrom;
        public ushort MinusPulsesPhaseTo;
        public byte ManualTDRSyncType;
        public byte ManualAvg;
        public ushort MinLevelOfExternalPulse;
        public ushort MinLevelOfpublicPulse;
        public ushort TdrWatchMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] Reserved;
    }
}

/*
 * Fixed 124-byte per-channel record in which Pack = 4 inserts padding after narrow fields that
 * come before wider ones.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stChPDParameters
    {
        public byte FromChannel;
        /// <summary>
        /// Three pad bytes after FromChannel put this float at offset 4.
        /// </summary>
        public float ChannelSensitivity;
        public ushort Q02;
        /// <summary>
        /// Q02 at offset 8 is followed by two pad bytes, so this float starts at 12.
        /// </summary>
        public float Q02mV;
        public float Q02Plus;
        public float Q02Minus;
        public uint PDI;
        public uint PDIPlus;
        public uint PDIMinus;
        public uint SumPDAmpl;
        public uint SumPDPlus;
        public uint SumPDMinus;
        public ushort PDI_t;
        public ushort PDI_j;
        public ushort Q02_t;
        public ushort Q02_j;

        public byte Separations;
        public byte State;
        public ushort AlarmStatus;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxLimit)] public uint[] P;
        public uint MatrixLen;
        public ushort MatrixType;
        public ushort NumberOfPeriods;
        public ushort CHPhase;
        /// <summary>
        /// Private but still marshalled: these 30 bytes fill offsets 94 to 123.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)] private byte[] Reserved;
    }
}

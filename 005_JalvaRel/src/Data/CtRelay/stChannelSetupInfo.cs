/*
 * Per-channel setup record with Pack = 4 padding. It ends at offset 81 and rounds up to 84 bytes.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stChannelSetupInfo
    {
        public byte On;
        /// <summary>
        /// Three pad bytes after On align this float to offset 4.
        /// </summary>
        public float ChannelSensitivity;
        public byte PDMaxWidth;
        public byte PDIntervalTime;
        public byte ThirtyPercentsLevel;
        public byte TenPercentsLevel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxLimit)] public uint[] P;
        public byte CHPhase;
        public byte CalcPDILimit;
        public byte Filter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] NoiseOn;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] NoiseType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] NoiseShift;
        public byte Polarity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] ThirtyPercentsLevelPOL;
        /// <summary>
        /// The byte fields from CHPhase to ThirtyPercentsLevelPOL run unpadded from offset 36 to
        /// 47, so this float array starts aligned at 48.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public float[] FallingPOL;
        public byte TimeOfArrival;
        public byte ThirtyPercentsLevelTOA;
        /// <summary>
        /// Two pad bytes after ThirtyPercentsLevelTOA at offset 57 put this float at offset 60.
        /// </summary>
        public float FallingTOA;
        public byte DelayTOA;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] Reserved;
    }
}

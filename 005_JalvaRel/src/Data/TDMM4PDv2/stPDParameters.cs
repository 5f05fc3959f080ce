/*
 * Sequential, 4-byte-packed layout with fixed-size arrays lets this struct be marshalled to and
 * from an unmanaged memory block of the same layout.
 */
namespace JalvaRel.Data.TDMM4PDv2
{
    using System.Collections;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        public ushort Channels;
        public ushort Matrix;
        public ushort MaxPDIChannel;
        public ushort MaxQ02Channel;
        public float Frequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PJump;
        public ushort State;
        public float ZoneWidth;
        public ushort ZonesCount;
        public float AngleStep;
        public ushort AnglesCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public stChPDParameters[] Param;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Reserved;

        /// <summary>
        /// Exposes the 16 bits of Channels as a per-channel mask; for example, Channels = 5 sets
        /// bits 0 and 2 on little-endian platforms.
        /// </summary>
        public BitArray IsEnabled => new BitArray(System.BitConverter.GetBytes(Channels));
    }
}

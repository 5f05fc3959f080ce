using System.Collections;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    /// <summary>
    /// PD parameters of a TDMM4PD measurement: enabled channels (one bit each), mains frequency and
    /// the fifteen channel records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        public ushort Channels;
        public float Frequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public stChPDParameters[] Param;

        /// <summary>
        /// One flag per bit of Channels, 16 entries.
        /// </summary>
        public BitArray IsEnabled => new BitArray(System.BitConverter.GetBytes(Channels));
    }
}

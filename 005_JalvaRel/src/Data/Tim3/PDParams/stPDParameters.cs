using System.Collections;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.Tim3.PDParams
{
    /// <summary>
    /// PD parameters of a TIM3 measurement: enabled channels (one bit each), mains frequency,
    /// pulse-rise speed limits and the sixteen channel records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        public ushort Channels;
        public float Frequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public stChPDParameters[] Param;

        /// <summary>
        /// One flag per bit of Channels, 16 entries.
        /// </summary>
        public BitArray IsEnabled => new BitArray(System.BitConverter.GetBytes(Channels));
    }
}

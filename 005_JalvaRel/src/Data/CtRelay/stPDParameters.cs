using System.Collections;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay
{
    /// <summary>
    /// PD parameters of a CT-Relay measurement: enabled channels (one bit each), mains frequency and
    /// the channel records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        public ushort Channels;
        public float Frequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxPDChannels)]
        public stChPDParameters[] Param;

        /// <summary>
        /// One flag per bit of Channels, 16 entries.
        /// </summary>
        public BitArray IsEnabled => new BitArray(System.BitConverter.GetBytes(Channels));
    }
}

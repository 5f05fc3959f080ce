using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM45
{
    /// <summary>
    /// PD parameters of a CDM-45 measurement: enabled channels (one bit each, read through the
    /// indexer), mains frequency, pulse-rise speed limits and the 45 channel records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] Channels;
        public float Frequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 45)]
        public stChPDParameters[] Param;

        /// <summary>
        /// Whether channel index is enabled: bit index of the Channels words.
        /// </summary>
        public bool this[int index] => (Channels[index / 32] & (1u << (index % 32))) != 0;
    }
}

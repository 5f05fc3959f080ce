/*
 * A fixed 32-byte online matrix header that holds a Channels number rather than an inline array of
 * channel records.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct OnlineMatrixV2
    {
        public float Shift;
        public float Freq;
        public int Seconds;
        public uint Channels;
        public uint R1;
        public uint R2;
        public uint R3;
        public uint R4;
    }
}

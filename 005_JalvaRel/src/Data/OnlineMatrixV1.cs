/*
 * Obsolete online matrix header: 12 header bytes followed inline by six 32-byte MatrixChannelV1
 * records, 204 bytes in total.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [Obsolete]
    public struct OnlineMatrixV1
    {
        public float Shift;
        public float Freq;
        public uint Seconds;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public MatrixChannelV1[] Channels;
    }
}

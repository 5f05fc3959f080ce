/*
 * Phase current and Zk results in 144 bytes; every field is four bytes wide, so Pack 4 adds no
 * padding. Six three-element arrays (72 bytes) and seven scalars (28 bytes) make 100 bytes,
 * followed by 44 reserved bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stZkParameters
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentAmpl; // 0:A, 1:B, 2:C

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentPhase;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentToBushingPhase;

        public float NeutralCurrent;
        public float NeutralToCurrentAPhase;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] ZkAmpl;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] ZkPhase;

        /// <summary>
        /// Unlike its float neighbours, ZkPercent holds unsigned 32-bit integers.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public uint[] ZkPercent;

        public float CurrentUnn;
        public float CurrentUnnPhase;

        public float Rated_Current;
        public float ActiveLoad;
        public float CurrentChannelShift;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
        public byte[] Reserved;
    }
}

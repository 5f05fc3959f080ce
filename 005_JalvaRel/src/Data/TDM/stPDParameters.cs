using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// PD measurement parameters of the TDM-family header, in the field order of the TDM-S and OVM
    /// v2 parameter blocks, with the six TDM channel records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        public uint Channels;
        public float Frequency;
        public ushort PhaseShift;
        public ushort ReadingSinPeriods;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PJump;
        public double StartRead1;
        public double StopRead1;
        public double StartRead2;
        public double StopRead2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public stChPDParameters[] Param;

        /// <summary>
        /// One flag per bit of Channels, 32 entries.
        /// </summary>
        public BitArray IsEnabled => new BitArray(BitConverter.GetBytes(Channels));
    }
}

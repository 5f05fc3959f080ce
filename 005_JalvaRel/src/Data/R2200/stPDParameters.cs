/*
 * Parameter block laid out sequentially with 4-byte packing so it can be marshalled to and from
 * unmanaged memory; its fixed-size arrays take their lengths from the constants.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.R2200
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDParameters
    {
        /// <summary>
        /// Computed on each access from Channels, one bit per channel (16 in all); it is a
        /// property, not a field, so it adds nothing to the layout.
        /// </summary>
        public System.Collections.BitArray IsEnabled => new System.Collections.BitArray(BitConverter.GetBytes(Channels));
        public ushort Channels;        
        public byte Matrix;
        public byte MaxPDIChannel;
        public byte MaxQ02Channel;
        public float Frequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)]
        public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSpeedLimit)]
        public ushort[] PJump;
        public byte State;
        public float ZoneWidth;
        public byte ZonesCount;
        public float AngleStep;
        public byte AnglesCount;
        public float ReserveP;
        public stPDSetupInfo PDSetupInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Reserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxPDChannels)]
        public stChPDParameters[] Param;
    }
}

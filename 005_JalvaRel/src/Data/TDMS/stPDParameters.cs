/*
 * A fixed binary layout of acquisition parameters that Marshal can copy to and from unmanaged
 * memory. Its single property reads the Channels field as a per-channel bit mask.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace JalvaRel.Data.TDMS
{
    /// <summary>
    /// With sequential layout and Pack=4, field order and sizes set every byte offset, so
    /// reordering or retyping a field shifts all later fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct stPDParameters
    {
        public UInt32 Channels;
        public UInt32 PDBoards;
        public UInt32 PDPulses;
        public Single Frequency;
        public UInt16 dBGain;
        public UInt16 Divider;
        public UInt16 ReadingSinPeriods;
        public UInt16 ADCFreq;
        public UInt16 TriggerFreq;
        public UInt16 PulsesInterval;
        public Byte State;
        public Byte Matrix;
        public UInt32 MatrixLen;
        public UInt16 MatrixType;
        public UInt32 SourceLen;
        public UInt16 SourceType;
        public UInt32 PDWaveLen;
        public byte MaxPDIChannel;
        public byte MaxQ02Channel;
        /// <summary>
        /// Each ByValArray field must hold exactly SizeConst elements before the struct is
        /// marshaled to unmanaged memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst =2)]
        public UInt16[] PJump;
        public UInt16 PhaseShift;
        public Double StartRead1;
        public Double StopRead1;
        public Double StartRead2;
        public Double StopRead2;
        public UInt32 RealStartTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public stPDFilterSetup[] Filters;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public stChPDParameters[] Param;
        public UInt16 DefaultHFTrigger;
        public UInt16 DefaultUHFTrigger;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] PDBoardVer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] PDBoardType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        private Byte[] Reserved2;

        public BitArray IsEnabled
        {
            get
            {
                // On little-endian machines, bit i of Channels becomes bit i of the BitArray, so
                // Channels = 5 gives 32 bits with bits 0 and 2 set; each read builds a new copy,
                // so changing it leaves Channels unchanged.
                return new BitArray(BitConverter.GetBytes(Channels));
            }
        }

    }//stPDParameters

}//namespace JalvaRel.Data.TDMS

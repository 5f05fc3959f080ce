/*
 * Per-channel partial-discharge results with Pack 4, 120 bytes in total. Padding bytes sit after
 * WithChannels (ChannelSensitivity at offset 4), after Q02Minus (Q02mV at 16) and after State
 * (AlarmStatus at 66). The six PDI and sum values fill offsets 20 to 43, and 26 reserved bytes
 * close the record at 120.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDParameters
    {
        public byte FromChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] WithChannels;
        public float ChannelSensitivity;
        public ushort Q02; //uint16
        public ushort Q02Plus; //uint16
        public ushort Q02Minus; //uint16
        public float Q02mV;
        public uint PDI;
        public uint PDIPlus;
        public uint PDIMinus;
        public uint SumPDAmpl;
        public uint SumPDPlus;
        public uint SumPDMinus;
        public ushort PDI_t; //uint16
        public ushort PDI_j; //uint16
        public ushort Q02_t; //uint16
        public ushort Q02_j; //uint16
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] Separations;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] RefShift;	//sint8
        public byte WasBlockByT;
        public byte WasBlockByP;
        public float RatedVoltage;
        public float RatedCurrent;
        public byte State;
        public ushort AlarmStatus; //uint16
        /// <summary>
        /// Six 32-bit values starting at offset 68.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] P; //float
        public ushort IsOff; //uint16
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public byte[] Reserved;
    }
}

/*
 * One channel record laid out with Pack 4, 68 bytes in total. Three padding bytes follow On so
 * that ChannelSensitivity starts at offset 4, and two follow PDIntervalTime so that P starts at
 * 12. MinNoiseLevel lands on offset 48, and two trailing bytes after Reserve round the size up to
 * a multiple of four.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ChannelTdmm4v1Struct
    {
        public byte On; //uint8
        public float ChannelSensitivity;
        public byte PDMaxWidth; //uint8
        public byte PDIntervalTime; //uint8
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] P; //float
        /// <summary>
        /// A plain byte here, not the eCHPhase enum used in the TDM structs.
        /// </summary>
        public byte CHPhase;
        public byte CalcPDILimit;
        public byte Filter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] NoiseOn;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] NoiseType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] NoiseShift;		//sint8
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] MinNoiseLevel; //uint16
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] TimeOfArrival;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] Polarity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] Ref;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] RefShift;

        public byte DontCalcState;
        public byte TypeDatchik;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserve;
    }
}

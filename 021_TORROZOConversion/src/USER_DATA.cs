using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion
{
    public enum USER_DATA_Type : byte
    {
        CompressedSuncWaveform = 1
    }

    /// <summary>
    /// User data record (pattern type 0x90): the PRPD_PRPS prefix up to the frequencies, then the
    /// kind and size of the payload that follows; 512 bytes like the other records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USER_DATA
    {
        public byte patternType;
        public Int32 dataLength;
        public Int64 patternGenerationTime;
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        public byte dataType;
        public byte amplitudeUnit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;
        public byte bandwidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] lowerFrequency;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] higherFrequency;

        /// <summary>
        /// 355 + 1 + 4 = 360, + 152 reserved = 512.
        /// </summary>
        public USER_DATA_Type UserDataType;
        public Int32 PayloadSize;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 152)]
        public byte[] reserved;
    }
}

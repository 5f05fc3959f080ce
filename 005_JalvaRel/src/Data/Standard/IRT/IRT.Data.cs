/*
 * Declares serial-port setting codes and a byte-packed file format: a header with an ID tag,
 * lengths, CRC, image size, row data and temperature thresholds, followed by 768 floats. Pack = 1
 * adds no padding, so field order and array lengths alone fix every offset.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.Standard.IRT
{
    /// <summary>
    /// The stored code is the data-bit count minus 5; for example, IRTb_8_BITS is 8 − 5 = 3.
    /// </summary>
    public enum T_IRT_Bits : byte
    {
        IRTb_5_BITS = 0,
        IRTb_6_BITS = 1,
        IRTb_7_BITS = 2,
        IRTb_8_BITS = 3,
    }

    public enum T_IRT_SBits : byte
    {
        IRTs_1_BIT = 0,
        IRTs_15_BIT = 1,
        IRTs_2_BIT = 2,
    }

    /// <summary>
    /// NONE is 4 rather than 0, so a zeroed field reads as EVEN.
    /// </summary>
    public enum T_IRT_Parity : byte
    {
        EVEN = 0,
        ODD = 1,
        SPACE = 2,
        MARK = 3,
        NONE = 4,
        MULTI_DROP = 5,
    }

    /// <summary>
    /// These four 32-bit values go in the ID field of T_IRT_HDR_FILE, and an unlisted value still
    /// marshals without error.
    /// </summary>
    public enum T_IRT_IDs : UInt32
    {
        IDs_USER = 1380275029,
        IDs_FACTORY = 1413693766,
        IDs_RESULT = 1414288210,
        IDs_FILE = 1716802121,
    }

    /// <summary>
    /// Three arrays of four floats make 48 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_IRT_HDR_TEMP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] ZoneTmax;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] Warning;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] Alarm;
    }

    /// <summary>
    /// The fixed offsets are ID 0–3, LenHdr 4, CRC 6, Device_Number 8, EMI_KOEF 12, LenFile 16, W
    /// 18 and H 19. Offsets after Enables depend on the size of T_IRT_Enables.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_IRT_HDR_FILE
    {
        public T_IRT_IDs ID;
        public UInt16 LenHdr;
        public UInt16 CRC;
        public uint Device_Number;
        public float EMI_KOEF;
        public UInt16 LenFile;
        public byte W;
        public byte H;
        public T_IRT_Enables Enables;
        public byte SERIAL;
        public byte THysteresis;
        /// <summary>
        /// Rsv0 and Rsv1 are private, but the marshaller still copies them, so the reserved bytes
        /// keep their place in the layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        byte[] Rsv0;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public ulong[] ROW;
        public T_IRT_HDR_TEMP TEMPERATURE;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        uint[] Rsv1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_IRT_FILE
    {
        public T_IRT_HDR_FILE HDR;
        /// <summary>
        /// MATRIX takes 768 × 4 = 3072 bytes and starts right after HDR with no padding.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 768)]
        public float[] MATRIX;
    }
}

/*
 * Describes the header block of a UHF peak pattern as a byte-packed sequential struct of 512
 * bytes, with the same 338-byte prefix as the other pattern structs. Unlike them, its limits and
 * cutoff frequencies are real float fields, so they marshal directly as four-byte values with no
 * manual conversion.
 */
using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion.Caldario
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct UHFPeakPattern
    {
        public byte patternType;            //图谱类型
        public int dataLength;              //数据长度
        public Int64 fileGenerationTime;    //文件生成时间，
        public byte signalSource;           //信号来源：1 = 设备，2 = 噪声
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;      //高压设备名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;      //高压设备编码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;     //检测位置名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;     //检测位置编码
        public short channel;               //通道号
        public byte dataType;               //数据类型
        public byte amplitudeUnit;          //振幅单位，dBmV
        public float minLimit;      //范围下限，单位为 dBmV
        public float maxLimit;      //范围上限，单位为 dBmV
        /// <summary>
        /// Example: bandwidth 20 gives 2 MHz.
        /// </summary>
        public byte bandwidth;              //带宽，范围 0～49，带宽 = bandwidth * 100KHz
        public float lowerFrequency;  //下限截止频率，转换成float类型后单位为MHz
        public float higherFrequency; //上限截止频率，转换成float类型后单位为MHz
        public int m;                       //截止频率 f2 - f1间采集子窗口数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;//放电类型概率
        /// <summary>
        /// Pads the 367 bytes above to the 512-byte block, so the total still matches the other
        /// structs.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 145)]
        public byte[] reserved;
    }
}

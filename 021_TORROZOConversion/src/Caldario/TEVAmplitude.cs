/*
 * Describes the header block of a TEV amplitude pattern as a byte-packed sequential struct of 512
 * bytes. It shares the 338-byte prefix of the other pattern structs through amplitudeUnit. Its
 * tail holds dBmV limits, average and maximum amplitude, a count and a severity score. Each of
 * these floats is stored as four raw bytes that the reader must reinterpret.
 */
using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion.Caldario
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct TEVAmplitude
    {
        public byte patternType;                 //图谱类型
        public int dataLength;                   //数据长度
        public Int64 fileGenerationTime;          //文件生成时间，1970.1.1至今的ms数
        public byte signalSource;                //信号来源：1 = 设备，2 = 噪声
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;          //高压设备名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;          //高压设备编码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;         //检测位置名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;        //检测位置编码
        public short channel;               //通道号
        public byte dataType;               //数据类型
        public byte amplitudeUnit;             //幅值单位，默认dBmV
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;      //设备告警阈值下限,单位dBmV,转换成float类型后单位为 dBmV
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;      //转换成float类型后单位为 dBmV
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] amplitude;     //暂态地电波的平均幅值,转换成float类型后单位为 dBmV
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxAmplitude; //暂态地电波的最大幅值,转换成float类型后单位为 dBmV
        /// <summary>
        /// A plain int, unlike the four-byte float fields around it, so it can be read directly.
        /// </summary>
        public int n;                      //暂态地电波的个数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] severity;     //严重性评估，转换成float类型后的范围0-4
        /// <summary>
        /// Pads the 362 bytes above out to 512.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 150)]
        public byte[] reserved;
    }
}

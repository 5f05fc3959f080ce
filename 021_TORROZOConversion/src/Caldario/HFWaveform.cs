/*
 * Lays out the header block of an HF waveform pattern as a byte-packed sequential struct of 512
 * bytes. It opens with the same 338-byte prefix as the other pattern structs, from patternType
 * through amplitudeUnit, followed by limits, filter band, counts, sample rate, eight probability
 * bytes and 133 reserved bytes. Several values are held as four raw bytes and must be
 * reinterpreted as float when read.
 */
using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion.Caldario
{
    /// <summary>
    /// Pack = 1 removes alignment padding, so the int dataLength sits at offset 1, right after the
    /// one-byte patternType.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct HFWaveform
    {
        public byte patternType;                  //图谱类型
        public int dataLength;                    //采集时间窗口内的点数
        public Int64 fileGenerationTime;          //文件生成时间，从1970.1.1至今的ms数
        public byte signalSource;                 //信号来源：1 = 设备，2 = 噪声
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;            //高压设备名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;            //高压设备实体编码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;           //检测位置名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;           //检测位置编码
        public short channel;                     //通道号
        public byte dataType;                     //数据类型
        public byte amplitudeUnit;               //振幅单位，pC或dB
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;       //范围下限，转换成float类型后单位为PC或dB
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;       //范围上限，转换成float类型后单位为pC或dB
        [MarshalAs(UnmanagedType.U1)]
        public byte bandwidth;                    //带宽，范围 0～49，带宽 = bandwidth * 100KHz
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] lowerFrequency;//下限截止频率，转换成float类型后单位为KHz
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] higherFrequency;//上限截止频率，转换成float类型后单位为KHz
        public int n;                             //采样点数
        public int m;                             //采集时间窗口数，为0时代表没有采集到窗口数的参数值
        public Int64 sampleRate;          //数据采样率，转换成float类型后单位为MHz
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;//放电类型概率
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 133)]
        public byte[] reserved;
    }
}

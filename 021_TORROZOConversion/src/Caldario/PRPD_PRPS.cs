/*
 * Describes the header block of a PRPD or PRPS pattern as a 512-byte, byte-packed sequential
 * struct. Its first 355 bytes, through higherFrequency, have the same layout as HFWaveform. After
 * them come three int counts for sub-windows, points and phase bins, then eight probability bytes
 * and 137 reserved bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion.Caldario
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct PRPD_PRPS
    {
        /// <summary>
        /// Stored as one byte while the PatternType enum is int-based, so values such as 17 or 18
        /// must be cast when compared.
        /// </summary>
        public byte patternType;                 //图谱类型
        public int dataLength;                   //图谱检测数据长度
        public Int64 patternGenerationTime;       //图谱生成时间，触发图谱检测的最新波形的Epoch ms数
        public byte signalSource;                //信号来源：1 = 设备，2 = 噪声
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;           //高压设备名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;           //高压设备编码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;          //检测位置名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;         //检测位置编码
        public short channel;                    //通道号
        public byte dataType;                    //数据类型
        public byte amplitudeUnit;              //振幅单位：pC/dB
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;      //设备告警阈值下限,单位pC/dB
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;      //设备告警阈值上限,单位pC/dB
        /// <summary>
        /// Has no explicit MarshalAs, unlike HFWaveform, but a plain byte field already marshals as
        /// one byte, so the offsets still match.
        /// </summary>
        public byte bandwidth;                  //带宽，范围 0～49，带宽 = bandwidth * 100KHz
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] lowerFrequency;//下限截止频率，转换成float类型后单位为KHz
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] higherFrequency;//上限截止频率，转换成float类型后单位为KHz
        public int m;                           //截止频率 f2 - f1 间采集子窗口数
        public int n;                           //单个子窗口采集点数
        public int p;                           //相位窗格Phi数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;//局放类型概率
        /// <summary>
        /// Pads the 375 bytes above to the 512-byte block size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 137)]
        public byte[] reserved;
    }
}

/*
 * Describes the fixed header of a data file as a byte-packed sequential struct, so marshalling
 * puts each field at an exact offset with no padding. Summing the field sizes gives
 * 4+4+8+128+32+1+4+1+32+32+4+32+4+2+4+220 = 512 bytes, the same size as each pattern struct in
 * this namespace.
 */
using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct DatfileHeader
    {
        public int fileLength;              //文件长度，头结构体+标准版本号+所有图谱长度，以字节为单位
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] standardVersion;      //标准版本号，北京工大V1.0可设置为0x00000000
        public Int64 fileGenerationTime;    //文件生成时间，从1970.1.1至今的ms数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] substationName;       //变电站名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] substationCode;       //变电站实体编码
        [MarshalAs(UnmanagedType.U1)]
        public byte weather;             //天气：1 = 晴，2 = 阴，3 = 雨，4 = 雪，5 = 雾，6 = 雷，7 = 多云，255 = 其它
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] temperature;         //监测时的温度，转换成float类型后单位为℃
        [MarshalAs(UnmanagedType.I1)]
        public byte humidity;            //监测时的湿度，范围0-100
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] deviceManufacturer;    //设备厂家
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] deviceModel;           //设备型号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] deviceFirmwareVersion; //设备固件版本号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] deviceSerialNo;        //设备序列号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] frequency;      //中心频率，转换后单位为KHz
        public short patternCount;         //图谱类型数量
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] acquiredFrequency;//数据采集频率，转换后单位为KHz
        /// <summary>
        /// Pads the struct to exactly 512 bytes; changing any SizeConst above shifts every later
        /// offset and this total.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 220)]
        public byte[] reserved;
    }
}

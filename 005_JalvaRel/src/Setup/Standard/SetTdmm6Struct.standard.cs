/*
 * Device setup image with Pack = 4: schedule type and 50 measurement times, display and Modbus
 * bytes, twelve coordinate words, X, Y and Z sizes with a float speed, then threshold, tolerance,
 * channel and frequency values, save policy bytes, four-byte speed warning and alarm arrays,
 * reserve and CRC.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm6Struct : IReportBlock, IDeviceSetup
    {
        public byte ScheduleType;
        public MeasuringTimeTdmm6Struct DTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public MeasuringTimeTdmm6Struct[] MeasurementsInfo;
        public ushort DisplayFlag;
        public byte OutTime;
        public byte DeviceNumber;
        public byte BaudRate;
        public byte ModBusProtocol;
        public byte Stopped;
        public byte ReadAnalogFromRegisters;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public ushort[] Coordinate; //Координаты камер
        public ushort SizeX;
        public ushort SizeY;
        public ushort SizeZ;
        public float Scorost;
        public ushort Porog;
        public ushort Dopusk;
        public byte Channels;
        /// <summary>
        /// Channels is a byte at an even offset after the ushort Dopusk, so one padding byte comes
        /// before Freq.
        /// </summary>
        public ushort Freq;
        public ushort CalcPer;
        public byte Exist3D;
        public byte SaveMode;
        public byte SaveDays;
        public byte SaveNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] SpeedWarning;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] SpeedAlarm;
        public byte SpeedDays;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]
        public byte[] Reserve;
        public ushort CRC;
    }
}

/*
 * Device setup image with Pack = 4: a schedule type with 50 measurement times, display, port and
 * Modbus bytes, frequency and position settings, 11 sensitivity values, 8 warning and alarm words,
 * a row of mode flags, 56 reserved bytes and a CRC.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm5Struct : IReportBlock, IDeviceSetup
    {
        public byte ScheduleType;
        public MeasuringTimeTdmm5Struct dTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public MeasuringTimeTdmm5Struct[] MeasurementsInfo;
        public ushort DisplayFlag;
        public byte OutTime;
        public byte DeviceNumber;
        public byte BaudRate;
        public byte ModbusProtocol;
        public byte Stopped;
        public byte AlarmMode;
        public ushort Freq;
        public ushort NPos;
        public ushort MinPorog;
        public ushort TypeSensor;
        public uint PorogI;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public uint[] Sens;
        public byte TypeA1_5;
        /// <summary>
        /// TypeA1_5 sits on a 4-byte boundary after the uint array, so one padding byte comes
        /// before this ushort array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] WarnAlarm;
        public byte SaveModeRPN;
        public byte PortParity;
        public byte StopBits;
        public byte AutoCalibration;
        public byte Direction;
        public byte USource;
        public byte TypeGetPos;
        public byte UseExternalCommand;
        public byte NoSensor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        public byte[] reserved;
        public ushort CRC;
    }
}

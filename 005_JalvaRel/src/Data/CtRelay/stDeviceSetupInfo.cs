/*
 * Device-wide setup record in a sequential Pack = 4 layout. Offsets past dTime depend on the size
 * of stMeasurementsInfo, which is repeated MaxMeasurementsPerDay = 50 times.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stDeviceSetupInfo
    {
        public byte ScheduleType;
        public stMeasurementsInfo dTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxMeasurementsPerDay)] public stMeasurementsInfo[] MeasurementsInfo;
        public uint DisplayFlag;
        public byte RelayMode;
        public ushort TimeOfRelayAlarm;
        public byte OutTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] DeviceNumber;
        /// <summary>
        /// BaudRate, ModBusProtocol and ClientServer each hold UartPorts = 2 single bytes, so
        /// indexes 0 and 1 line up across all three arrays.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = UartPorts)] public byte[] BaudRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = UartPorts)] public byte[] ModBusProtocol;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = UartPorts)] public byte[] ClientServer;
        public byte Stopped;
        public ushort AlarmEnable;
        public short Termostat;
        public byte ReReadOnAlarm;
        public float RatedCurrent;
        public float RatedVoltage;
        public byte ReadAnalogFromRegisters;
        public byte ObjectType;
        public float Power;
        public byte NeutralType;
        public short reserv;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] PortParity;
        public ushort SwitchOnDetectionType;
        public float PDDetectionLevel;
        /// <summary>
        /// Private, so it cannot be set from outside the struct, but its 56 bytes still count in
        /// the marshalled layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)] private byte[] reserved;
    }
}

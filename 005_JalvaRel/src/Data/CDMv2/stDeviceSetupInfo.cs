/*
 * Holds the device-wide setup record as a sequential Pack = 4 layout so Marshal can copy it to and
 * from a byte buffer. The offsets of later fields depend on the sizes of the nested structs and on
 * the Consts counts used in SizeConst.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stDeviceSetupInfo
    {
        public uint DeviceID;
        public uint DeviceNumber;
        /// <summary>
        /// Byte arrays are 1-byte aligned and sit back to back. mac_address fills offsets 8 to 13,
        /// and the three 4-byte arrays follow at 14, 18 and 22, which puts ip_port at offset 26.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] mac_address;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] ip_address;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] ip_netmask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] ip_gateway;
        public ushort ip_port;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] modbus_addr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] ModBusProtocol;
        /// <summary>
        /// Its element count comes from Consts.BOARD_USART_CNT, so changing that constant shifts
        /// every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.BOARD_USART_CNT)] public sam_usart_opt_t[] usart_settings;
        public byte ScheduleType;
        public stMeasurementsInfo dTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxMeasurementsPerDay)] public stMeasurementsInfo[] MeasurementsInfo;
        public byte RelayMode;
        public ushort TimeOfRelayAlarm;
        public byte OutTime;
        public byte Stopped;
        public ushort AlarmEnable;
        public byte ReReadOnAlarm;
        public short TimeZone;
        public byte IsTranslationCommand;
        public byte TranslationStartAddr;
        public byte TranslationEndAddr;
        public short HeaterOnTemperature;
        public stPDTrendSettings TrendSetup;
        public byte EthernetProtocol;
        public byte EthernetType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public CDMModbusFunction[] ModbusFunction;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 126)] public byte[] Reserved;
    }
}

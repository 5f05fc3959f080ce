/*
 * Holds one device's full setup as a native image in Pack = 4 layout: checksum, identity and
 * Modbus addressing, slave and master RS-485 settings, fixed tables of slave devices, elements,
 * texts and temperature sensors, Ethernet settings, KTTS warning and alarm levels with polling
 * intervals, then a reserved byte tail.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetBdmMainStruct : IDeviceSetup
    {
        /// <summary>
        /// These counts set the SizeConst of the tables below, so changing one moves every field
        /// that comes after that table.
        /// </summary>
        public const int MAX_ELEMENTS_COUNT = 400;
        public const int MAX_DEVICES_COUNT = 50;
        public const int MAX_TEXT_COUNT = 40;
        public const int MAX_TEMPERATURE_COUNT = 480;

        public ushort CRC;
        public ushort DeviceId;
        public byte Firmware;
        public byte ModbusAddress;
        public ModbusTypesBdmMainStruct ModbusType;

        public Rs485BdmMainStruct Rs485SlaveSetup;
        public Rs485BdmMainStruct Rs485MasterSetup;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DEVICES_COUNT)]
        public SlaveDeviceBdmMainStruct[] SlaveDevices;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ELEMENTS_COUNT)]
        public ElementBdmMainStruct[] Elements;
        public EthernetBdmMainStruct EthernetSetup;

        public float KttsWarning;
        public float KttsAlarm;
        /// <summary>
        /// KttsAlarm ends on a 4-byte boundary, so this ushort leaves two padding bytes under Pack
        /// = 4 and RateKttsWarning starts aligned again.
        /// </summary>
        public ushort PollingInterval;
        public float RateKttsWarning;
        public float RateKttsAlarm;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_TEXT_COUNT)]
        public ElementTextBdmMainStruct[] TextElements;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_TEMPERATURE_COUNT)]
        public TemperatureSensorBdmMainStruct[] TemperatureSensors;

        public ushort TSensorPollingInterval;
        public byte TemperatureWarning;
        public byte TemperatureAlarm;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048 - 1415)]
        public byte[] Reserved;
    }
}

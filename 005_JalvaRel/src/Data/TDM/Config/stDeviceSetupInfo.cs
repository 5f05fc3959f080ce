/*
 * General device settings marshalled byte for byte with Pack 1, so every field sits directly after
 * the previous one and field order is the wire order. It nests stMeasurementsInfo for the schedule
 * and stPDTrendSettings for the trend settings, and each nested struct keeps its own packed size.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stDeviceSetupInfo
    {
        public uint DeviceID;

        public byte ScheduleType;

        /// <summary>
        /// A single Hour/Min pair, kept apart from the 50-entry table below.
        /// </summary>
        public stMeasurementsInfo dTime;

        /// <summary>
        /// Fifty two-byte entries, 100 bytes in total.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxMeasurementsPerDay)]
        public stMeasurementsInfo[] MeasurementsInfo;

        public uint DisplayFlag;

        public byte RelayMode;

        public ushort TimeOfRelayAlarm;

        public byte OutTime;

        /// <summary>
        /// Each of the five Modbus arrays holds ModBusPorts elements at one byte per port, so with
        /// one port each array adds a single byte.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ModBusPorts)]
        public byte[] DeviceNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ModBusPorts)]
        public byte[] BaudRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ModBusPorts)]
        public byte[] ModBusProtocol;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ModBusPorts)]
        public byte[] ClientServer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ModBusPorts)]
        public byte[] PortParity;

        public byte Stopped;

        public ushort AlarmEnable;

        public byte ReReadOnAlarm;

        public byte ReadAnalogFromRegisters;

        public byte Enable;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxStrLenEnterprise)]
        public byte[] NameEnterprise;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxStrLenObject)]
        public byte[] NameObject;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxStrLenSheme)]
        public byte[] NameSheme;

        public short HeaterOnTemperature;

        /// <summary>
        /// The address is kept as four ushort fields of two bytes each, while GateWay and NetMask
        /// are four-byte arrays.
        /// </summary>
        public ushort IP1;
        public ushort IP2;
        public ushort IP3;
        public ushort IP4;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.Mac_Addres)]
        public byte[] Mac_Addres;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.GateWay)]
        public byte[] GateWay;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.NetMask)]
        public byte[] NetMask;

        public byte CurrentSetEnable;
        public short TimeZone;
        public byte EthernetProtocol;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.CCSides)]
        public byte[] CCType;

        public byte IsTranslationCommand;
        public byte TranslationStartAddr;
        public byte TranslationEndAddr;
        public byte FiberOpticCountDev;

        /// <summary>
        /// Embedded inline as 14 bytes rather than referenced.
        /// </summary>
        public stPDTrendSettings TrendSetup;

        #region ВерсияПО_2_16
        /// <summary>
        /// Under the default ANSI character set of StructLayout, this char is marshalled as one
        /// byte, although it takes two bytes in managed memory.
        /// </summary>
        public char GPS_Hardware;
        #endregion
    }
}

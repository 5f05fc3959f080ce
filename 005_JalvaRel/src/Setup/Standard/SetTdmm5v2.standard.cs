/*
 * Device setup image for a board with two serial ports and Ethernet, laid out with Pack = 4 and
 * sized from the shared constants: measurement schedule, per-port Modbus and serial settings,
 * network addresses, thresholds, 17 per-channel sensitivity and gain values, warning and alarm
 * words, save and RPN channel lists, four 4–20 input settings, commutation counters, 116 reserved
 * bytes and a CRC.
 */
using System.Runtime.InteropServices;
using JalvaRel.Setup.Standard;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm5v2Struct : IDeviceSetup
    {
        public byte ScheduleType;
        public SetTdmm5v2Measure DTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.MaxMeasurementsPerDay)]
        public SetTdmm5v2Measure[] MeasurementsInfo;
        public byte ModbusAddress;

        /// <summary>
        /// One byte per serial port, two in all, and the next three arrays are sized the same way.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.BOARD_USART_CNT)]
        public byte[] BaudRate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.BOARD_USART_CNT)]
        public byte[] ModbusProtocol;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.BOARD_USART_CNT)]
        public byte[] PortParity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.BOARD_USART_CNT)]
        public byte[] StopBits;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] MacAddress;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IpAddress;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IpNetmask;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IpGateway;

        public ushort IpPort;
        public byte Stopped;
        public byte AlarmMode;
        public ushort Freq;
        public ushort NPos;
        public ushort MinPorog;

        public ushort CalcPer;
        /// <summary>
        /// Bytes 0 to 141 run up to the end of CalcPer: 3 schedule bytes, 50 two-byte entries, then
        /// the port and network bytes. Pack = 4 therefore inserts two padding bytes, and PorogI
        /// starts at 144.
        /// </summary>
        public uint PorogI;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.MAX_REAL_CHANNELS)]
        public uint[] Sens;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.MAX_REAL_CHANNELS)]
        public uint[] Gain;
        public byte TypeA1_5;
        /// <summary>
        /// Gain ends at byte 284 and TypeA1_5 takes that byte, so three padding bytes put ICorrect
        /// at 288.
        /// </summary>
        public uint ICorrect;
        public byte PorogA;

        /// <summary>
        /// Holds one more entry than there are real channels: 18 words.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.MAX_REAL_CHANNELS + 1)]
        public ushort[] WarnAlarm;

        public byte SaveModeShedule;
        public byte SaveDays;
        public byte SaveNum;

        /// <summary>
        /// MAX_DY gives nine bytes here and nine in RPNChannel.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.MAX_DY)]
        public byte[] SheduleChannel;

        public byte RPNSaveMode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SetTdmm5v2Const.MAX_DY)]
        public byte[] RPNChannel;
        public byte AutoCalibration;
        public byte Direction;
        public byte USource;
        public byte TypeGetPos;

        public byte UseExternalCommand;
        public byte NoSensor;
        public byte IsToArchiveData;
        public byte ISource;
        /// <summary>
        /// Four entries of 12 bytes each, so the array spans 48 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public SetTdmm5v2Ch4to20[] Channels4to20;
        public uint CountCommutationBefore;
        public uint MaxCountCommutation;
        public ushort DevType;
        public byte TSource;
        public byte FindFalseStart;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 116)]
        public byte[] Reserve;

        public ushort CRC;
    }
}

/*
 * Fixed binary layouts for setup records and their byte-sized codes, which the interop marshaler
 * maps to and from raw bytes. Field order, Pack and each ByValArray SizeConst fix every offset and
 * the total size. Pack = 1 removes all padding, while Pack = 4 lets fields align to their own
 * size, up to four bytes. Array fields are null in a default instance and must be allocated before
 * marshaling.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    /// <summary>
    /// With Pack = 4 and the default ANSI char set, where each char takes one byte, the size adds
    /// up to 12 + 12 + 96 + 4 + 12 + 24 + 12 + 4 + 8 + 104 = 288 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SideTdmm3v2Struct : IReportBlock
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CInp;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] Tg;

        /// <summary>
        /// 32 * 3 gives 96 chars in one inline block, and 32 * 3 follows the three-element arrays
        /// around it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 3)]
        public char[] BushingName;

        public float VoltageNom;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] TemperForTg;

        public float TgWarningLevel;
        public float TgAlarmLevel;

        public float CWarningLevel;
        public float CAlarmLevel;

        public float UnbWarningLevel;
        public float UnbAlarmLevel;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public int[] BushingType;

        public int TSource;
        public float KTWarningLevel;
        public float TrendWarningLevel;

        /// <summary>
        /// Private fields are still marshaled, so this block of 26 ints (104 bytes) holds its space
        /// in the layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        private int[] Reserve;
    }

    /// <summary>
    /// With Pack = 1 there is no padding: 21 floats (84 bytes) + 4 + 6 + 16 = 110 bytes. The
    /// private fields still take part in marshaling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SideToSideDataTdmm3v1Struct
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private float[] Amplitude1;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private float[] Amplitude2;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private float[] PhaseShift;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private float[] CurrentAmpl;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private float[] CurrentPhase;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private float[] ZkAmpl;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private float[] ZkPhase;

        private float CurrentChannelShift;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] ZkPercent;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserved;
    }

    /// <summary>
    /// Pack = 4 can add padding between the byte fields and the wider fields that follow them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SlaveDeviceBdmMainStruct
    {
        public byte IsActive;
        public SlaveTypeBdmMainStruct Type;
        public byte ModbusAddress;
        public ModbusTypesBdmMainStruct ModbusType;
        public ElementCoordsBdmMainStruct Coordinates;
        public ushort PollingInterval;
    }

    public enum SlaveTypeBdmMainStruct : byte
    {
        /// <summary>
        /// A zero value marks an empty slot, and 0xFF is the value reserved for Unknown.
        /// </summary>
        Empty   = 0x00,
        BdmPd   = 0x01,
        BdmCb   = 0x02,
        Unknown = 0xFF
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct TemperTdmm7Struct
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] On;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public short[] VibraAlarmPorog;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public short[] VibraWarningPorog;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] DTAlarmH;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] DTAlarmL;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] Luft;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserve;
    }

    /// <summary>
    /// With Pack = 1, SerialNo sits at offset 1 with no padding after ModbusAddress.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TemperatureSensorBdmMainStruct
    {
        public byte ModbusAddress;
        public ushort SerialNo;
        public PhaseEnumBdmMainStruct Phase;
        public byte X;
        public byte Y;
    }

    /// <summary>
    /// With Pack = 4 and only 2-byte fields, the size is 2 + 4 + 6 + 1 + 1 + 2 = 16 bytes, with
    /// Reserve ending on an even offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct TrendAlarmTdmm4v2Struct
    {
        public ushort DeltaValue;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] ZeroValue;

        public ushort RisingTrendCoeff;
        public ushort FallingTrendCoeff;
        public ushort JumpExistCoeff;
        public byte TrendType;
        public byte JumpType;
        public ushort Reserve;
    }

    public enum UsartBaudRateBdmMainStruct : byte
    {
        /// <summary>
        /// Each code is an index rather than a rate. Each step doubles the rate, except 38400 to
        /// 57600, which is ×1.5.
        /// </summary>
        Usart9600   = 0,
        Usart19200  = 1,
        Usart38400  = 2,
        Usart57600  = 3,
        Usart115200 = 4,
        Usart230400 = 5
    }

    public enum UsartDataBitsBdmMainStruct : byte
    {
        /// <summary>
        /// The codes run in reverse: the code equals 8 minus the bit count, so 7 bits gives 1 and 5
        /// bits gives 3.
        /// </summary>
        UsartBit5 = 3,
        UsartBit6 = 2,
        UsartBit7 = 1,
        UsartBit8 = 0
    }

    public enum UsartParityBdmMainStruct : byte
    {
        UsartParityNone      = 0x00,
        UsartParityOdd       = 0x01,
        UsartParityEven      = 0x02,
        UsartParityMark      = 0x03,
        UsartParitySpace     = 0x04,
        UsartParityMultiDrop = 0x05
    }

    public enum UsartStopBitsBdmMainStruct : byte
    {
        UsartStop1   = 0x00,
        UsartStop1_5 = 0x01,
        UsartStop2   = 0x02
    }

    /// <summary>
    /// These are 17 ushort fields packed with no gaps, so the struct is 34 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VestaParamsTdmm0Struct
    {
        public ushort Status;
        public ushort ChannelA1;
        public ushort ChannelB1;
        public ushort ChannelC1;
        public ushort ChannelA2;
        public ushort ChannelB2;
        public ushort ChannelC2;
        public ushort OilTemperatureChannel;
        public ushort CurrentLoadModule;
        public ushort RatedCurrent;
        public ushort OperatingVoltage;
        public ushort WarningThreshold;
        public ushort DefectThreshold;
        public ushort RelativeDistanceL1;
        public ushort RelativeDistanceL2;
        public ushort IdlingThreshold;
        public ushort DiagnosticsThreshold;
    }

    /// <summary>
    /// The size is 8 + 5 × 16 + 32 + 16 = 136 bytes. Sens starts at offset 88, which is already
    /// 4-aligned, so Pack = 4 adds no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct VibrationTdmm7Struct
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] On;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] VibraAlarmPorog;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] VibraWarningPorog;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] DTAlarmH;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] DTAlarmL;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] Luft;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] Sens;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserve;
    }

    /// <summary>
    /// With Pack = 1, the three threshold bytes plus 32 reserved bytes make 35 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZkSideToSideTdmm3v1Struct
    {
        public byte ZkYellowThresholld;
        public byte ZkRedThresholld;
        public byte ZkTrendAlarm;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZkTdmm3v1Struct
    {
        public byte CalcZkOnSide;
        public byte MaxParameterChange;
        public byte AlarmHysteresis;
        public byte DaysToCalculateTrend;
        public byte AveragingForZk;
        public byte ReReadOnAlarm;
        public byte ZkDays;
        public byte Empty;

        /// <summary>
        /// A one-element ByValArray of structs embeds 35 bytes inline rather than a reference.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public ZkSideToSideTdmm3v1Struct[] ZkSideToSideSetup;

        /// <summary>
        /// Because the layout uses Pack = 1, this 8-byte field lands at offset 8 + 35 = 43, which
        /// is not 8-aligned.
        /// </summary>
        public long FaultDate;

        /// <summary>
        /// The total size is 8 + 35 + 8 + 28 = 79 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
        public byte[] Reserve;
    }
}

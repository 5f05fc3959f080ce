/*
 * Declares fixed binary layouts for setup, calibration, channel, measurement and common-parameter
 * blocks. In each struct, the sequential field order, the Pack value and the MarshalAs sizes fix
 * the byte offset of every field when the struct is marshaled to or from unmanaged memory. Several
 * structs hold others inline, such as channel settings that embed threshold blocks and device
 * blocks that embed measuring-time records, so changing one struct's size shifts the offsets in
 * every struct that contains it. Arrays filled by unmarshaling come back with exactly their
 * SizeConst length.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
	/// <summary>
	/// Pack 4: the five three-element arrays take 60 bytes and the 32-int reserve 128 more, 188
	/// bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct AdditParamsTdmm3v2Struct
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public float[] AngleShift;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public float[] SensorCap;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public float[] C3Cap;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public uint[] VoltDivInputCoef;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public uint[] VoltDivOutputCoef;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		private int[] Reserve;
	}

	/// <summary>
	/// Pack 1 with three ushorts gives a 6-byte block.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AdditionalDataWriteControlTdmm0Struct : IReportBlock
	{
		public ushort IsSignalSaved;

		public ushort IsSpectrumSaved;

		public ushort IsHarmonicSaved;
	}

	/// <summary>
	/// Four bytes in the order month, year, day, hour; the marshaler maps bytes by declaration
	/// order, so this non-chronological sequence must stay as declared.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AutoBalanceTdmm3v1Struct
	{
		public byte Month;

		public byte Year;

		public byte Day;

		public byte Hour;
	}

	/// <summary>
	/// Pack 1, 200 bytes: 30 floats (120 bytes), then two 10-element uint arrays (40 bytes each).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct BaseLineZkTableTdmm3v1Struct
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
		public float[] ZkP;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public uint[] ZkPCount;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public uint[] ZkPOnDate;
	}

	/// <summary>
	/// Pack 4 inserts 2 padding bytes after Temper. The six ints fill bytes 0–23, Temper sits at
	/// 24–25 and Current starts at 28, so Voltage begins at 40, Angle at 52, and the size is 64.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct BaseMeasureTdmm3v2Struct
	{
		public int Year;

		public int Month;

		public int Day;

		public int Hour;

		public int Min;

		public int Sec;

		public short Temper;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public float[] Current;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public float[] Voltage;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public float[] Angle;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct BaseUnbalanceTdmm3v2Struct
	{
		public float VectorLen;

		public float VectorAn;
	}

	/// <summary>
	/// Pack 4: the arrays and RealCur reach offset 116 and NullLinePower takes 116–117. The byte
	/// fields end at 124 and Reserve ends at 135, so padding rounds the size to 136.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CalibrationCoeffTdmm1Struct
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public float[] TemperatureK;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public float[] TemperatureB;

		public float RealCur;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public float[] Current;

		public ushort NullLinePower;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] TemperatureSigns;

		public byte TemperatureChannel;

		public byte DevRCur;

		public byte TempDiff;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Pack 1, 144 bytes: the seven float arrays and the two single floats take 128 bytes, then 16
	/// bytes of byte arrays follow with no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CalibrationCoeffTdmm3v1Struct
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public float[] TemperatureK;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public float[] TemperatureB;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public float[] CurrentK;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public float[] HumidityOffset;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public float[] HumiditySlope;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public float[] VoltageK;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public float[] CurrentB;

		public float I4_20K;

		public float I4_20B;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] CurrentChannelOnPhase;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Pack 4, 164 bytes: the three 12-float arrays fill 0–143, the two 4-byte arrays 144–151 and
	/// LoadCurrentKoef 152–163.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CalibrationTdmm3v2Struct
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public float[] CalibrAngle;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public float[] RmsKoef_I;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public float[] RmsKoef_U;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] RegValue;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] TempValue;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public float[] LoadCurrentKoef;
	}

	/// <summary>
	/// Pack 4: the 11 ushorts of NullLine end at 22, so 2 padding bytes put A at 24. B starts at
	/// 68, DegreeRS at 112, Reserve at 248 and CRC at 280, with the size padded to 284.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CalibrationTdmm5Struct
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		public ushort[] NullLine;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		public float[] A;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		public float[] B;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 34)]
		public float[] DegreeRS;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;

		public ushort CRC;
	}

	/// <summary>
	/// Pack 1, 206 bytes: 32 bytes of scalar fields and 18 bytes of Reserve2, then six 26-byte
	/// ChannelThresholdTdmm0Struct blocks stored inline from offset 50.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct Channel25SettingsTdmm0Struct : IReportBlock
	{
		public ushort Number;

		public ushort IsOn;

		public ushort Type;

		public ushort Reserve;

		public ushort SensorType;

		public ushort SensorNumber;

		public float SensorSensitivity;

		public ushort HighPassFilter;

		public ushort LowPassFilter;

		public ushort ReadingPeriod;

		public ushort RegistrationPointCount;

		public ushort AveragesNumber;

		public ushort SaveShift;

		public ushort Reserve1;

		public ushort ValueOffset;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
		public ushort[] Reserve2;

		/// <summary>
		/// The marshaler copies all six nested blocks in place, so growing
		/// ChannelThresholdTdmm0Struct shifts Reserve3 in ChannelSettingsTdmm0Struct.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public ChannelThresholdTdmm0Struct[] ChannelThresholds;
	}

	/// <summary>
	/// Pack 4: Status takes 0–1 and 2 padding bytes align Date to 4. The arrays run from 8 to 67,
	/// the two floats to 75 and reserved to 107, for a size of 108.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ChannelCalibrationTdmm4v2Struct : IReportBlock
	{
		public ushort Status;

		public uint Date;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public float[] Amplitudes;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public ushort[] PulsesCnt;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public short[] TimeDelay;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public ushort[] PulsesResidual;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public ushort[] SourceChannels;

		public float CalibPulsesFreq;

		public float CalibPulsesAmpl;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] reserved;
	}

	/// <summary>
	/// The 206-byte channel block plus 97 ushorts (194 bytes) gives exactly 400 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ChannelSettingsTdmm0Struct
	{
		public Channel25SettingsTdmm0Struct ChannelSettings;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 97)]
		public ushort[] Reserve3;
	}

	/// <summary>
	/// Pack 4 puts 3 padding bytes after On so ChannelSensitivity sits at 4, and 2 more before P so
	/// it starts at 12. The remaining bytes and ushorts pack tightly up to 66, padded to a 68-byte
	/// size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ChannelTdmm4v1Struct
	{
		public byte On;

		public float ChannelSensitivity;

		public byte PDMaxWidth;

		public byte PDIntervalTime;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public uint[] P;

		public byte CHPhase;

		public byte CalcPDILimit;

		public byte Filter;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] NoiseOn;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] NoiseType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] NoiseShift;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public ushort[] MinNoiseLevel;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public byte[] TimeOfArrival;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public byte[] Polarity;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public byte[] Ref;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public byte[] RefShift;

		public byte DontCalcState;

		public byte TypeDatchik;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Pack 4, 140 bytes: two bytes and then 2 padding bytes put ChannelSensitivity at 4, and P
	/// ends at 24. The ushort and short arrays run 26–121, Reserved ends at 138, and padding rounds
	/// the size to 140.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ChannelTdmm4v2Struct : IReportBlock
	{
		public byte On;

		public byte StateCalcOn;

		public float ChannelSensitivity;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public uint[] P;

		public byte CHPhase;

		public byte CalcPDILimit;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public ushort[] Filter;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public ushort[] Falling;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
		public ushort[] Source;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public ushort[] AmplitudeShift;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public ushort[] RefThirtyPercents;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public short[] TOADelay;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Reserved;
	}

	/// <summary>
	/// Pack 4, 92 bytes: padding after the first two bytes puts Sens at 4, and NumSens with the two
	/// byte fields fills 8–11. The four floats take 12–27, Gain 28 and Reserve 29–91.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ChannelTdmm9Struct
	{
		public byte On;

		public byte OnCalibr;

		public float Sens;

		public ushort NumSens;

		public byte SensorID;

		public byte SensorType;

		public float Koef_K;

		public float Koef_B;

		public float Fc_K;

		public float Fc_B;

		public byte Gain;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 63)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Pack 1, 26 bytes: ten ushorts fill 0–19, ThresholdLevel 20–23 and Reserve2 24–25;
	/// Channel25SettingsTdmm0Struct embeds six of these.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ChannelThresholdTdmm0Struct : IReportBlock
	{
		public ushort Number;

		public ushort IsOn;

		public ushort IsAlarm;

		public ushort IsRelayOperation;

		public ushort Reserve;

		public ushort ThresholdType;

		public ushort FrequencyLowLimit;

		public ushort FrequencyHighLimit;

		public ushort TimeUp;

		public ushort Reserve1;

		public float ThresholdLevel;

		public ushort Reserve2;
	}

	/// <summary>
	/// Pack 1, 80 bytes: the date fields run Month, Day, Year at offsets 18, 20 and 22. NameObject
	/// is 40 raw bytes at 40–79 whose text encoding is not set here.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CommonInfoTdmm0Struct : IReportBlock
	{
		public ushort IdDevice;

		public ushort VersionFirmware;

		public ushort Reserve;

		public ushort StateTotal;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public ushort[] Reserve1;

		public ushort HasErrors;

		public ushort Month;

		public ushort Day;

		public ushort Year;

		public ushort Hours;

		public ushort Minutes;

		public ushort Seconds;

		public ushort Errors;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public ushort[] Reserve2;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
		public byte[] NameObject;
	}

	/// <summary>
	/// Pack 1, 102 bytes of 16-bit words with no gaps. NetMask, MacAddress and IpAddress store each
	/// element as a ushort, so a four-element address occupies 8 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CommonParamsTdmm0Struct : IReportBlock
	{
		public ushort SerialNumberDevice;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public ushort[] Reserve;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public ushort[] NetMask;

		public ushort TftpStatus;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public ushort[] MacAddress;

		public ushort EthernetState;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public ushort[] Reserve1;

		public ushort AccessMode;

		public ushort IsMonitoringOn;

		public ushort PowerFrequency;

		public ushort StatusAlarm;

		public ushort StatusWarning;

		public ushort IsModulesAccessAllowed;

		public ushort ModbusAddress;

		public ushort Rs4851Rate;

		public ushort Rs4851Modbus;

		public ushort Rs4851Parity;

		public ushort Rs4851Delay;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public ushort[] IpAddress;

		public ushort DataInterval;

		public ushort IsReceivingFromM2;

		public ushort IsStateChangingSaveOn;

		public ushort Rs4852Rate;

		public ushort Rs4852Parity;

		public ushort Rs4852DataBits;

		public ushort Rs4852StopBits;

		public ushort IsRedirectTo4852On;

		public ushort Rs4853Rate;

		public ushort Rs4853Parity;

		public ushort SaveIntervalMin;

		public ushort HeaterMode;

		public ushort Rs4853DataBits;

		public ushort Rs4853StopBits;

		public ushort IsRedirectTo4853On;
	}

	public static class Constants
	{
		public const byte ADEsNumber = 4;

		public const byte MaxTransformerSides = 2;

		public const byte MaxBushingCountOnSide = 3;
	}

	/// <summary>
	/// Pack 4: padding after RelayMode puts TimeOfRelayAlarm at 4, the five bytes fill 6–10, and
	/// one pad byte aligns Channels to 12. The threshold arrays run 16–255 and the three uints
	/// 256–267, and the two byte levels plus Reserve end at exactly 300.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DeviceTdmm10Struct
	{
		public ushort DisplayFlag;

		public byte RelayMode;

		public ushort TimeOfRelayAlarm;

		public byte OutTime;

		public byte DeviceNumber;

		public byte BaudRate;

		public byte ModBusProtocol;

		public byte Parity;

		public uint Channels;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
		public float[] AlarmThresholds;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
		public float[] WarningThresholds;

		public uint BinAlarmEnable;

		public uint BinAlarmThresholds;

		public uint SignalOffLevel;

		public byte ZkWarningLevel;

		public byte ZkAlarmLevel;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
		public byte[] Reserve;
	}

	/// <summary>
	/// No StructLayout attribute is given, so the C# default applies: sequential order with default
	/// packing, where each field aligns to its natural size rather than to a fixed Pack value.
	/// </summary>
	public struct DeviceTdmm4v1Struct
	{
		public byte ScheduleType;

		public MeasuringTimeTdmm4v1Struct dTime;

		/// <summary>
		/// Fifty MeasuringTimeTdmm4v1Struct values are stored inline after the single dTime entry.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public MeasuringTimeTdmm4v1Struct[] MeasurementsInfo;

		public ushort DisplayFlag;

		public byte RelayMode;

		public ushort TimeOfRelayAlarm;

		public byte OutTime;

		public byte DeviceNumber;

		public byte BaudRate;

		public byte ModBusProtocol;

		public byte Stopped;

		public ushort AlarmEnable;

		public short Termostat;

		public byte ReReadOnAlarm;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
		public float[] RatedCurrent;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
		public float[] RatedVoltage;

		public byte ReadAnalogFromRegisters;

		public byte ObjectType;

		public float Power;

		public ushort SwitchOffDetection;

		public ushort DetectionMethod;

		public float DetectionLevel;

		public byte DontMaskSyncErrorWhenObjectIsOff;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 55)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Pack 4; DeviceNumber, BaudRate, ModBusProtocol and PortParity are two-byte arrays here,
	/// where DeviceTdmm10Struct uses single bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DeviceTdmm4v2Struct : IReportBlock
	{
		public byte ScheduleType;

		public MeasuringTimeTdmm4v2Struct DTime;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public MeasuringTimeTdmm4v2Struct[] MeasurementsInfo;

		public uint DisplayFlag;

		public byte RelayMode;

		public byte MaxRelayLevel;

		public ushort TimeOfRelayAlarm;

		public byte OutTime;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] DeviceNumber;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] BaudRate;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] ModBusProtocol;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] PortParity;

		public byte Stopped;

		public ushort AlarmEnable;

		public byte ReReadOnAlarm;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public float[] RatedVoltage;

		public byte NeutralType;

		public byte SwitchOnDetectionType;

		public byte DontMaskSyncErrorWhenObjectIsOff;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 62)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Pack 4, 24 bytes: ADC_Points 0–3, ADC_Freq 4–5, the two bytes 6–7 and Reserve 8–23.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DeviceTdmm7Struct
	{
		public uint ADC_Points;

		public ushort ADC_Freq;

		public byte Ed_Izm;

		public byte ICP_or_4_20_;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Pack 4: the fields before DTime pack without gaps into bytes 0–36, ending with ScheduleType
	/// at 36. Where DTime starts depends on the alignment of MeasuringTimeTdmm9Struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DeviceTdmm9Struct
	{
		public uint DeviceID;

		public uint DeviceNumber;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] BaudRate;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] ModBusProtocol;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] PortParity;

		/// <summary>
		/// One byte per element here, unlike the ushort arrays used for addresses in
		/// CommonParamsTdmm0Struct.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] mac_address;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] ip_address;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] ip_netmask;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] ip_gateway;

		public ushort ip_port;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public byte[] modbus_addr;

		public byte ScheduleType;

		public MeasuringTimeTdmm9Struct DTime;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public MeasuringTimeTdmm9Struct[] MeasurementsInfo;

		public byte Stopped;

		public ushort AlarmEnable;

		public byte ReReadOnAlarm;

		public byte IsTranslationCommand;

		public byte TranslationStartAddr;

		public byte TranslationEndAddr;

		public byte EthernetProtocol;

		public byte Compress;

		public byte SaveMode;

		public byte SaveDays;

		public byte SaveNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public byte[] Reserve;
	}

	/// <summary>
	/// Stores a type block and then a coordinate block, one after the other.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ElementBdmMainStruct
	{
		public ElementTypeBdmMainStruct Type;

		public ElementCoordsBdmMainStruct Coordinates;
	}

	/// <summary>
	/// Three bytes; Pack 4 adds no padding because no field is wider than one byte, so the size is
	/// 3.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ElementCoordsBdmMainStruct
	{
		public byte X;

		public byte Y;

		public byte Z;
	}
}

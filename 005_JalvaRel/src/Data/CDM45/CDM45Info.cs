/*
 * Defines fixed-layout structs that mirror a 45-channel device's configuration and measurement
 * records for the interop marshaller. stSetup nests version, identity, an 80-element scheme,
 * device settings, PD settings with 45 channel entries, analog calibration and 45 channel
 * calibrations, and ends with a CRC. The 30-channel variant also uses the channel, element,
 * identity, device-setup and analog-calibration types declared here. Sizes follow from declaration
 * order, Pack = 4 alignment and each ByValArray SizeConst, so changing any of them moves every
 * later offset. stChPDParameters, stDefect, stJumpParameters, stParamsRFM and stSyncInfo are not
 * nested in stSetup.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM45
{
    /// <summary>
    /// Holds only a 64-byte reserve, so it contributes exactly 64 bytes to stSetup and has no typed
    /// contents.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAnalogCalibration
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Reserved;
    }

    /// <summary>
    /// DeltaValue, the two ZeroValue entries and three coefficients end at 12, TrendType and
    /// JumpType fill 12-13, and Reserv closes the struct at 16 bytes with 2-byte alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCDMTrendAlarmSettings
    {
        public ushort DeltaValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] ZeroValue;
        public ushort RisingTrendCoeff;
        public ushort FallingTrendCoeff;
        public ushort JumpExistCoeff;
        public byte TrendType;
        public byte JumpType;
        public ushort Reserv;
    }

    /// <summary>
    /// The header ushort and two bytes fill 0-3. ChannelSensitivity, the two Q02 counters, six
    /// floats and six uints run to 60, and seven ushorts end at 74. Two pad bytes then align P at
    /// 76, and PpC ends the struct at 116 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDParameters
    {
        public ushort SourcePhaseShift;
        public byte NoiseLevel;
        public byte Rezerv;
        public float ChannelSensitivity;
        public ushort Q02MaxPulse;
        public ushort Q02;
        public float Q02mV;
        public float Q02Plus;
        public float Q02Minus;
        public float Q02nC;
        public float Q02nCPlus;
        public float Q02nCMinus;
        public uint PDI;
        public uint PDIPlus;
        public uint PDIMinus;
        public uint SumPDAmpl;
        public uint SumPDPlus;
        public uint SumPDMinus;
        public ushort PDI_t;
        public ushort PDI_j;
        public ushort Q02_t;
        public ushort Q02_j;
        public ushort CHPhase;
        public ushort State;
        public ushort AlarmStatus;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] P;
        public uint MatrixLen;
        public ushort MatrixType;
        public ushort NumberOfPeriods;
        public ushort DefectDetectionMethod;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public short[] ProbablyDefectPlace;
        public byte IsOff;
        public byte ChPhShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] PpC;
    }

    /// <summary>
    /// On and CHPhase are each followed by three pad bytes, so ChannelSensitivity sits at 4 and P
    /// at 12. The remaining fields pack tightly to 80 bytes, which is the per-entry size behind
    /// both the 30- and 45-entry ChannelInfo arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelSetupInfo
    {
        public byte On;
        public float ChannelSensitivity;
        public byte CHPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] P;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] Filter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] Falling;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Source;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] AmplitudeShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ThirtyPercents;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public sbyte[] TOADelay;
        public ushort Ku;
        public ushort CableLength;
        public ushort SchemeElement;
        public byte DontSaveTDR;
        public byte PartOfSwitchGear;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] PpC;
    }

    /// <summary>
    /// DefectID and Channel fill offsets 0-1, two pad bytes align DefectIntensity at 4, and the
    /// 8-byte reserve ends the struct at 20 bytes. All fields are private and no members are
    /// declared, so outside code cannot read or set them by name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDefect
    {
        private byte DefectID;
        private byte Channel;
        private float DefectIntensity;
        private float DefectProbality;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] Reserv;
    }

    /// <summary>
    /// The three 20-byte identifier arrays follow DeviceNumber with no padding, filling offsets 4
    /// to 64. The 64-byte reserve brings the total to 128 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDeviceIDSetup
    {
        public uint DeviceNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] CustomerID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] PlantID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] ObjectID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] reserved;
    }

    /// <summary>
    /// stMeasurementsInfo has byte alignment, so dTime sits at offset 1 and the 50 schedule entries
    /// span 3 to 103. One pad byte then aligns DisplayFlag at 104, and another after RelayMode puts
    /// TimeOfRelayAlarm at 110. The byte arrays pack without gaps up to AlarmEnable at 128,
    /// TrendSetup occupies 172-188, and the struct totals 224 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDeviceSetupInfo
    {
        public byte ScheduleType;
        public stMeasurementsInfo dTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public stMeasurementsInfo[] MeasurementsInfo;
        public uint DisplayFlag;
        public byte RelayMode;
        public ushort TimeOfRelayAlarm;
        public byte OutTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] DeviceNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] BaudRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ModBusProtocol;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ClientServer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] PortParity;
        public byte Stopped;
        public ushort AlarmEnable;
        public byte ReReadOnAlarm;
        public byte ReadAnalogFromRegisters;
        public short HeaterOnTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] IP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Mac_Addres;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] NetMask;
        public float RatedVoltage;
        public ushort SwitchOnDetectionType;
        public ushort FlashByExternalLEDS;
        public float PDDetectionLevel;
        public byte SaveConfig;
        public byte WatchEnable;
        public byte Reserv1;
        public byte Reser2;
        public stCDMTrendAlarmSettings TrendSetup;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] reserved;
    }

    /// <summary>
    /// Five bytes fill 0-4 and one pad byte aligns LLen at 6. The two 21-byte name arrays span 12
    /// to 54, Ku sits at 54, and the 5-byte reserve ends at 62. With 2-byte alignment the struct is
    /// 62 bytes, so arrays of it pack with no gaps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stElement
    {
        public byte EType;
        public byte Ch;
        public byte SType;
        public byte LType;
        public byte LPhase;
        public ushort LLen;
        public ushort L1;
        public ushort L2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] cablename;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] cablemark;
        public ushort Ku;
        public byte PartOfSwitchGear;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] reserv;
    }

    /// <summary>
    /// Has no StructLayout attribute, but C# structs default to sequential layout and four uint
    /// fields need no padding, so the struct is 16 bytes either way.
    /// </summary>
    public struct stJumpParameters
    {
        public uint JumpPDI;
        public uint JumpPDI2;
        public uint JumpQ02;
        public uint JumpQ022;
    }

    /// <summary>
    /// Two bytes with byte alignment, so arrays of it take two bytes per entry even under Pack = 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMeasurementsInfo
    {
        public byte Hour;
        public byte Min;
    }

    /// <summary>
    /// Same layout as the 30-channel type: 84 bytes per entry, so the 45 entries in stSetup take
    /// 3780 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDChCalibration
    {
        public ushort Status;
        public uint Date;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public float[] Amplitudes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public ushort[] PulsesCnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] TimeDelay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PulsesResidual;
        public float CalibPulsesFreq;
        public float CalibPulsesAmpl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public ushort[] SourceChannels;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] reserved;
    }

    /// <summary>
    /// The five ushorts and five bytes end at 15, one pad byte aligns ChannelInfo at 16, and its 45
    /// entries of 80 bytes end at 3616. FiltrInfo sits at 3640 and TDRInfo at 3646 with 2-byte
    /// alignment. Reserved ends at 3710, and two trailing pad bytes give 3712 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDSetupInfo
    {
        public ushort SaveMode;
        public ushort ReadingSinPeriods;
        public ushort SaveDays;
        public ushort SaveNum;
        public ushort PhShift;
        public byte CalcSpeedStackSize;
        public byte PDMaxWidth;
        public byte PDIntervalTime;
        public byte ThirtyPercentsLevel;
        public byte TenPercentsLevel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 45)]
        public stChannelSetupInfo[] ChannelInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] PJump;
        public byte CalcPDILimit;
        public byte SyncType;
        public float publicSyncFrequency;
        public float PulsesAmpl;
        public float PulsesFreq;
        public stParamDiagFiltr FiltrInfo;
        public stTDRParameters TDRInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] PhShifts;
        public ushort DoCalcPowerShift;
        public byte DontBlockInPause;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] Reserved;
    }

    /// <summary>
    /// Six bytes with byte alignment, so it adds exactly six bytes wherever it is embedded and
    /// needs no padding of its own.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParamDiagFiltr
    {
        public byte CalcType;
        public byte MinCountPercent;
        public byte GroupCountPercent;
        public byte MinPowerPercent;
        public byte MinAvgPowerPercent;
        public byte MaxPowerPercent;
    }

    /// <summary>
    /// Has no StructLayout attribute. With the default sequential layout and no field wider than
    /// four bytes, the offsets match the explicitly packed 30-channel version: Peaks at 58 and 92
    /// bytes in total.
    /// </summary>
    public struct stParamsRFM
    {
        public uint CountRFM;
        public short SizeRFM;
        public uint BlockRFMLen;
        public byte TypeBlock;
        public byte CountBlocks;
        public byte CountSin;
        public int KoefUsil;
        public float BegShiftDbKu;
        public ushort Porog;
        public float Coeff;
        public byte NumChan;
        public float Freq;
        public ushort RFMSaveMode;
        public uint CountAvgRFM;
        public float dt;
        public ushort Pulse;
        public ushort PulseMirror;
        public byte Polarity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] Peaks;
    }

    /// <summary>
    /// All 80 Elements entries are marshalled whatever ElementCount holds. At 62 bytes each they
    /// span offsets 2 to 4962, and the struct totals 4976 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stScheme
    {
        public ushort ElementCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
        public stElement[] Elements;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] reserv;
    }

    /// <summary>
    /// VerInfo's 50 bytes are followed by two pad bytes, so DeviceIDSetup starts at 52. After the
    /// 4976-byte scheme at 180, SetupInfo lands on 5156, which is already 4-aligned, and
    /// PDSetupInfo on 5380. CRC sits at 12936 after the 45 calibration entries, for 12940 bytes
    /// overall.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSetup
    {
        public stVersionInfo VerInfo;
        public stDeviceIDSetup DeviceIDSetup;
        public stScheme Scheme;
        public stDeviceSetupInfo SetupInfo;
        public stPDSetupInfo PDSetupInfo;
        public stAnalogCalibration CalibrationCoeff;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 45)]
        public stPDChCalibration[] PDCalibration;
        public ushort CRC;
    }

    /// <summary>
    /// The sync arrays fill offsets 4 to 36 and the reserve ends at 100. CRC is followed by two pad
    /// bytes, for 104 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSyncInfo
    {
        public uint LeadingInput;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] SyncFreq;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] SyncShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Reserv;
        public ushort CRC;
    }

    /// <summary>
    /// The struct is 32 bytes with only 2-byte alignment, so in stPDSetupInfo it follows the
    /// six-byte FiltrInfo at an even offset with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stTDRParameters
    {
        public ushort TDRSaveMode;
        public ushort TDRPeriods;
        public byte TDRStartMode;
        public byte TDRChannel;
        public ushort PlusPulsesAmplFrom;
        public ushort PlusPulsesAmplTo;
        public ushort PlusPulsesPhaseFrom;
        public ushort PlusPulsesPhaseTo;
        public ushort MinusPulsesAmplFrom;
        public ushort MinusPulsesAmplTo;
        public ushort MinusPulsesPhaseFrom;
        public ushort MinusPulsesPhaseTo;
        public byte ManualTDRSyncType;
        public byte ManualAvg;
        public ushort MinLevelOfExternalPulse;
        public ushort MinLevelOfpublicPulse;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Reserv;
    }

    /// <summary>
    /// Five ushorts and a 40-byte reserve make 50 bytes. The private fields have no accessors, so
    /// outside code cannot reach them by name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stVersionInfo
    {
        private ushort DeviceType;
        private ushort SoftwareVer;
        private ushort AlteraVer;
        private ushort SetupVer;
        private ushort MeasureVer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        private byte[] Reserved;
    }
}

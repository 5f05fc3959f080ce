/*
 * Describes the byte image of a 30-channel device configuration as fixed-layout structs, so the
 * interop marshaller can copy it to and from unmanaged memory. stSetup is the root: it holds a
 * version block, identity, a 40-element wiring scheme, device settings, PD settings with 30
 * channel entries, analog calibration, 30 per-channel calibrations and a trailing CRC. The
 * channel, element, identity, device-setup and analog-calibration types come from CDM45. The
 * same-named types declared here take precedence over their CDM45 counterparts, and that is how
 * the arrays shrink. A managed array shorter than its SizeConst cannot be marshalled to native
 * memory.
 */
using JalvaRel.Data.CDM45;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// With Pack = 4, Status fills offsets 0-1 and two pad bytes put Date at 4. The ushort arrays
    /// end at 46, two more pad bytes put CalibPulsesFreq at 48, and reserved ends at 82. The struct
    /// therefore occupies 84 bytes, and the 30 entries in stSetup take 2520.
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
    /// Matches the CDM45 stPDSetupInfo field for field, except that ChannelInfo holds 30 entries.
    /// Each entry is 80 bytes, so the array spans offsets 16 to 2416, after one pad byte that
    /// follows the five byte fields. The struct totals 2512 bytes.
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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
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
    /// Each byte or short field is padded up to the next 4-byte field. SizeRFM ends at 6, so
    /// BlockRFMLen sits at 8, and the three bytes ending at 15 push KoefUsil to 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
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
    /// Nothing here ties ElementCount to the array: all 40 Elements entries are always marshalled.
    /// Each CDM45 stElement is 62 bytes with 2-byte alignment, so Elements spans offsets 2 to 2482
    /// and the struct is 2496 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stScheme
    {
        public ushort ElementCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public stElement[] Elements;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] reserv;
    }

    /// <summary>
    /// Fields are laid out in declaration order, so resizing any nested struct shifts every later
    /// field. VerInfo's 50 bytes plus two pad bytes put DeviceIDSetup at 52, the scheme at 180,
    /// SetupInfo at 2676 and PDSetupInfo at 2900. CRC lands at 7996, for 8000 bytes in total.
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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public stPDChCalibration[] PDCalibration;
        public ushort CRC;
    }

    /// <summary>
    /// The four SyncFreq and four SyncShift entries fill offsets 4 to 36 and the reserve ends at
    /// 100. CRC at 100-101 is followed by two pad bytes, giving 104 bytes.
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
    /// Every field falls on its natural alignment with no padding. Two ushorts, two bytes, eight
    /// ushorts ending at 22, two bytes, two ushorts and the 4-byte reserve total exactly 32 bytes
    /// with 2-byte alignment.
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
    /// The fields are private and the struct declares no members, so code outside it cannot read or
    /// assign them by name. Five ushorts plus 40 reserved bytes give 50 bytes.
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

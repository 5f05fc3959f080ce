/*
 * Declares the Zaltadex binary record layouts and the code tables used to read their byte fields.
 * Each record struct is sequential with Pack = 1, starts with the same 338-byte prefix of
 * patternType through amplitudeUnit, and ends in a reserved array. The reserved length makes up
 * the rest of 512 bytes, as the size notes work out. Several records also embed ZaltadexGpsInfo
 * and a 54-byte linkedNoiseData block, so those sizes enter the same arithmetic. DatFileEnd is a
 * separate 36-byte trailer. The enums add alias members so that names used by other converters
 * resolve to the same numeric codes.
 */
using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion
{
    /// <summary>
    /// This enum is int-backed, while every record's signalSource field is one byte, so converting
    /// in either direction needs a cast. Codes 1 and 2 each have three names, and because aliases
    /// are the same constant, a switch can list only one of them per code.
    /// </summary>
    public enum SignalSource : int
    {
        equipment = 1,
        noise = 2,
        Current = equipment,
        Noise = noise,
        Device = equipment,
        BackgroundNoise = noise
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TEVAmplitude
    {
        /// <summary>
        /// TEVAmplitude has no sensorType or PDTypeProbability. After the prefix come four raw
        /// 4-byte values at 338, 342, 346 and 350: minLimit, maxLimit, amplitude and maxAmplitude.
        /// </summary>
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        public byte signalSource;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        public byte dataType;
        public byte amplitudeUnit;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;

        /// <summary>
        /// amplitude and maxAmplitude stay as raw bytes; turning them into numbers is left to
        /// whatever reads the field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] amplitude;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxAmplitude;
        /// <summary>
        /// Size check: 338 + 4 × 4 limits/amplitudes = 354, + n = 358, + 54 linked noise = 412,
        /// + 24 GPS = 436, + 76 reserved = 512.
        /// </summary>
        public Int32 n;

        /// <summary>
        /// linkedNoiseData spans offsets 358 to 411 as an opaque array with no declared inner
        /// layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 54)]
        public byte[] linkedNoiseData;

        /// <summary>
        /// The nested struct is marshaled inline at offset 412. If ZaltadexGpsInfo changes size,
        /// reserved must change by the opposite amount to keep 512.
        /// </summary>
        public ZaltadexGpsInfo GpsCoordinates;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 76)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UHFPeakPattern
    {
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        public byte dataType;
        public byte amplitudeUnit;
        /// <summary>
        /// These limits are real float fields, 4 bytes each at 338 and 342, and marshal in the
        /// platform's native byte order. Other records keep the same positions as byte[4].
        /// </summary>
        public float minLimit;
        public float maxLimit;
        /// <summary>
        /// bandwidth takes one byte at 346, leaving lowerFrequency at 347 and higherFrequency at
        /// 351 unaligned, which Pack = 1 allows.
        /// </summary>
        public byte bandwidth;
        public float lowerFrequency;
        public float higherFrequency;
        /// <summary>
        /// m spans 355 to 358, so PDTypeProbability runs from 359 to 366.
        /// </summary>
        public Int32 m;

        // PDTypeProbability
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        /// <summary>
        /// 367 plus 145 reserved gives 512. This record declares no GPS or linked-noise block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 145)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HFWaveform
    {
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        public byte dataType;
        public byte amplitudeUnit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;

        /// <summary>
        /// bandwidth, lowerFrequency and higherFrequency sit at 346, 347 and 351 as in
        /// UHFPeakPattern. Here the two frequencies are raw byte[4] instead of float.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte bandwidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] lowerFrequency;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] higherFrequency;
        /// <summary>
        /// n is at 355, m at 359, sampleRate at 363 to 370 and PDTypeProbability at 371 to 378.
        /// </summary>
        public Int32 n;
        public Int32 m;
        public Int64 sampleRate;

        // PDTypeProbability
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        /// <summary>
        /// 379 plus 133 reserved gives 512, with no GPS block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 133)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACFeaturePattern
    {
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        [MarshalAs(UnmanagedType.U1)]
        public byte dataType;
        public byte amplitudeUnit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;

        [MarshalAs(UnmanagedType.U1)]
        public byte sensorType;
        /// <summary>
        /// 338 + 8 limits + sensorType = 347, + n = 351, + frequency = 355, + 8 probabilities =
        /// 363, + four signal values = 379, + bandwidth and two frequencies = 388, + 54 linked
        /// noise = 442, + 24 GPS = 466, + 46 reserved = 512.
        /// </summary>
        public Int32 n;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] frequency;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] signalPeak;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] signalRMS;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] signalF1;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] signalF2;

        /// <summary>
        /// Unlike HFWaveform and UHFPeakPattern, bandwidth comes after the signal values here, at
        /// 379. The two frequencies follow at 380 and 384, and linkedNoiseData starts at 388.
        /// </summary>
        public byte bandwidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] lowerFrequency;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] higherFrequency;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 54)]
        public byte[] linkedNoiseData;

        public ZaltadexGpsInfo GpsCoordinates;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 46)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACWaveform
    {
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        public byte dataType;
        public byte amplitudeUnit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;

        [MarshalAs(UnmanagedType.U1)]
        public byte sensorType;
        public Int32 n;
        /// <summary>
        /// 338 + 8 + 1 + n = 351, + sampleRate = 359, + 8 = 367, + 24 GPS = 391, + 121 reserved =
        /// 512.
        /// </summary>
        public Int64 sampleRate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        /// <summary>
        /// GpsCoordinates starts at 367, right after PDTypeProbability. The Caldario ACWaveform
        /// begins its reserved bytes at this same offset.
        /// </summary>
        public ZaltadexGpsInfo GpsCoordinates;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 121)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACPhasePattern
    {
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        [MarshalAs(UnmanagedType.U1)]
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        [MarshalAs(UnmanagedType.U1)]
        public byte dataType;
        [MarshalAs(UnmanagedType.U1)]
        public byte amplitudeUnit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;
        [MarshalAs(UnmanagedType.U1)]
        public byte sensorType;
        /// <summary>
        /// 338 + 8 + 1 + n = 351, + 8 = 359, + 24 GPS = 383, + 129 reserved = 512.
        /// </summary>
        public Int32 n;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        /// <summary>
        /// GpsCoordinates starts at 359, immediately after PDTypeProbability.
        /// </summary>
        public ZaltadexGpsInfo GpsCoordinates;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACFlyPattern
    {
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        [MarshalAs(UnmanagedType.U1)]
        public byte dataType;
        public byte amplitudeUnit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;

        [MarshalAs(UnmanagedType.U1)]
        public byte sensorType;
        /// <summary>
        /// The extra intervalUnit byte is why reserved is 128 here rather than the 129 of
        /// ACPhasePattern. Total: 348 + n = 352, + 8 = 360, + 24 GPS = 384, + 128 = 512.
        /// </summary>
        public byte intervalUnit;
        public Int32 n;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        /// <summary>
        /// GpsCoordinates starts at 360, because intervalUnit shifts everything after sensorType by
        /// one byte.
        /// </summary>
        public ZaltadexGpsInfo GpsCoordinates;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRPD_PRPS
    {
        public byte patternType;
        public Int32 dataLength;
        /// <summary>
        /// The name differs, but the field occupies offset 5 to 12 as fileGenerationTime does in
        /// the other records, so a reader of the shared prefix sees the same 8 bytes.
        /// </summary>
        public Int64 patternGenerationTime;
        public byte signalSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        public byte dataType;
        public byte amplitudeUnit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] minLimit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] maxLimit;
        /// <summary>
        /// bandwidth at 346 and the frequencies at 347 and 351 match the positions in HFWaveform.
        /// </summary>
        public byte bandwidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] lowerFrequency;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] higherFrequency;
        /// <summary>
        /// 338 + 8 + 1 + 8 = 355, + m, n, p = 367, + 8 = 375, + 54 linked noise = 429, + 24 GPS =
        /// 453, + 59 reserved = 512.
        /// </summary>
        public Int32 m;
        public Int32 n;
        public Int32 p;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 54)]
        public byte[] linkedNoiseData;

        public ZaltadexGpsInfo GpsCoordinates;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 59)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DatFileEnd
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] reserved;
        /// <summary>
        /// The CRC follows 32 reserved bytes at offset 32 of the 36-byte trailer. As a signed
        /// Int32, a value with the top bit set reads as negative.
        /// </summary>
        public Int32 CRC;
    }

    /// <summary>
    /// The enum is int-backed, but every code fits in the one-byte patternType field, so reading a
    /// record needs a cast from byte.
    /// </summary>
    public enum PatternType : int
    {
        /// <summary>
        /// The high nibble selects the family: 0x1 for HF, 0x2 for UHF, 0x3 for AC and 0x4 for TEV.
        /// Low nibble 0 is that family's Multi code; for example, AC_Waveform is 0x34, family 0x3,
        /// item 4.
        /// </summary>
        Multi = 0x00,

        HF_Multi = 0x10,
        HF_PRPD = 0x11,
        HF_PRPS = 0x12,
        HF_Waveform = 0x13,

        UHF_Multi = 0x20,
        UHF_PRPD = 0x21,
        UHF_PRPS = 0x22,
        UHF_Peak = 0x23,

        AC_Multi = 0x30,
        AC_Feature = 0x31,
        AC_Phase = 0x32,
        AC_Pulse = 0x33,
        AC_Waveform = 0x34,
        AC_PRPD = 0x35,
        AC_PRPS = 0x36,

        TEV_Multi = 0x40,
        TEV_Amp = 0x41,
        TEV_PRPD = 0x42,
        TEV_PRPS = 0x43,

        // Names other converters use for the same codes
        TEV_AMPLITUDE = TEV_Amp,
        /// <summary>
        /// Every alias shares a value with a canonical member, so ToString may return either name
        /// and a switch cannot use both as case labels. Some aliases cross families: PRPS_Phase and
        /// RadioPRPDList equal HF_PRPD (0x11), while PRPD_Phase and PRPDList equal UHF_PRPD (0x21).
        /// </summary>
        AC_FEATURE = AC_Feature,
        simpleACPRPD = AC_Phase,
        simpleACFlyTime = AC_Pulse,
        acWaveformInternal = AC_Waveform,
        PRPD_Phase = UHF_PRPD,
        PRPD_Waveform = UHF_PRPS,
        PRPS_Phase = HF_PRPD,
        PRPS_Waveform = HF_PRPS,
        PRPDList = UHF_PRPD,
        PRPBList = UHF_PRPS,
        RadioPRPDList = HF_PRPD,
        RadioPRPBList = HF_PRPS,
        TEVList = TEV_Amp,
        ACList = AC_Feature,
        ACShape = AC_Phase,
        ACFly = AC_Pulse,
        ACWave = AC_Waveform
    }

    public enum DataType : byte
    {
        Default = 0,
        type_int8 = 1,
        type_uint8 = 2,
        type_int16 = 3,
        type_int32 = 4,
        type_int64 = 5,
        type_float = 6,
        type_double = 7,
        /// <summary>
        /// BYTE equals type_uint8 (2). INT32 and Integer both equal type_int32 (4), and FLOAT32 and
        /// Float both equal type_float (6). Enum.Parse accepts all of these names, and a cast to
        /// the Caldario DataType keeps the number.
        /// </summary>
        BYTE = type_uint8,
        INT32 = type_int32,
        FLOAT32 = type_float,
        Integer = type_int32,
        Float = type_float,
    }

    public enum AmplitudeUnit : byte
    {
        dB = 1,
        dBm = 2,
        dBmV = 3,
        dBuV = 4,
        V = 5,
        mV = 6,
        uV = 7,
        percent = 8,
        A = 9,
        mA = 10,
        uA = 11,
        Ohm = 12,
        mOhm = 13,
        uOhm = 14,
        mPerSqrSecond = 15,
        mm = 16,
        degreeC = 17,
        degreeF = 18,
        Pa = 19,
        C = 20,
        mC = 21,
        uC = 22,
        nC = 23,
        pC = 24,
        /// <summary>
        /// PC is an alias of pC (24). No member is 0, so a zero byte casts to an unnamed
        /// AmplitudeUnit.
        /// </summary>
        PC = pC
    }

    public enum Weather : byte
    {
        /// <summary>
        /// Default, Undefind and Unknown are all 0xFF. Zero is not a member, so a zero-filled byte
        /// becomes an unnamed Weather and not Default.
        /// </summary>
        Default = 0xFF,
        Sunny = 1,
        Overcast = 2,
        Rainy = 3,
        Snowy = 4,
        Fogy = 5,
        Thunder = 6,
        Cloudy = 7,
        Undefind = Default,
        Unknown = Default
    }

    public enum DatFileClass : byte
    {
        /// <summary>
        /// The named classes are 1 to 8, with 0xFE and 0xFF as two distinct markers. Zero has no
        /// name.
        /// </summary>
        Corona = 1,
        Floating = 2,
        Surface = 3,
        Internal = 4,
        Particle = 5,
        External = 6,
        Repetitive = 7,
        FloatingNarrow = 8,
        Unloaded = 0xFE,
        Undefined = 0xFF
    }

    public enum PDType : byte
    {
        /// <summary>
        /// PDType runs from normal = 0 to unknown = 7, all within one byte.
        /// </summary>
        normal = 0,
        corona = 1,
        floating = 2,
        surface = 3,
        inter = 4,
        particle = 5,
        noise = 6,
        unknown = 7,
        // The PDUnit app's names for the classes above
        PD_TYPE_600 = corona,
        /// <summary>
        /// floating (2) has no PD_TYPE alias, so these names cover only 600 and 602 to 606. The
        /// names after them alias the PD_TYPE members; for example, BuZhi resolves through
        /// PD_TYPE_606 to unknown (7).
        /// </summary>
        PD_TYPE_602 = surface,
        PD_TYPE_603 = inter,
        PD_TYPE_604 = particle,
        PD_TYPE_605 = noise,
        PD_TYPE_606 = unknown,
        BaoMianFangDian = PD_TYPE_600,
        DaDianHe = PD_TYPE_602,
        JiDianOrFuGuanYongLiuFangDian = PD_TYPE_603,
        XiaoLeiDianFangDian = PD_TYPE_604,
        DianJiDianXiFangDian = PD_TYPE_605,
        BuZhi = PD_TYPE_606
    }
}

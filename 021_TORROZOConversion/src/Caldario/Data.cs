/*
 * Declares the Caldario record layouts as sequential Pack = 1 structs for byte-exact marshaling,
 * plus byte-valued DataType and AmplitudeUnit codes. Every record begins with the same 338-byte
 * prefix, patternType through amplitudeUnit, then has type-specific fields and a reserved array.
 * The reserved length brings each of the four records to 512 bytes. DatFileEnd is a separate
 * 36-byte trailer. The structs hold no logic, so resizing or adding a field only keeps its record
 * at 512 if reserved changes by the opposite amount.
 */
using System;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion.Caldario
{
    /// <summary>
    /// Pack = 1 keeps the same unpadded offsets as the Zaltadex records. This variant shares their
    /// 338-byte common prefix.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACFeaturePattern
    {
        /// <summary>
        /// Prefix offsets: patternType 0, dataLength 1, fileGenerationTime 5, signalSource 13,
        /// HVEquipmentName 14, HVEquipmentCode 142, testPositionName 174, testPositionCode 302,
        /// channel 334, dataType 336, amplitudeUnit 337.
        /// </summary>
        public byte patternType;
        public Int32 dataLength;
        public Int64 fileGenerationTime;
        public byte signalSource;

        /// <summary>
        /// ByValArray copies exactly SizeConst bytes inline, so the name fills offsets 14 to 141
        /// whatever the length of its text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] HVEquipmentName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] HVEquipmentCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] testPositionName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] testPositionCode;
        public Int16 channel;
        /// <summary>
        /// U1 is already how a byte marshals, so dataType stays at offset 336 as in the records
        /// where the attribute is absent.
        /// </summary>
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
        /// n lands at 347, right after the one-byte sensorType. Pack = 1 is what keeps it there;
        /// default packing would pad it to 348 and also move dataLength off offset 1.
        /// </summary>
        public Int32 n;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] frequency;

        /// <summary>
        /// frequency sits at 351 and PDTypeProbability at 355 to 362. The four signal values follow
        /// at 363, 367, 371 and 375.
        /// </summary>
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
        /// The four noise fields add 16 bytes that the Zaltadex ACFeaturePattern lacks. Its
        /// reserved block shrinks from 133 to 117 to compensate.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] noisePeak;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] noiseRMS;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] noiseF1;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] noiseF2;

        /// <summary>
        /// Worked total: 379 after signalF2, plus 16 noise bytes gives 395, plus 117 reserved gives
        /// 512.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 117)]
        public byte[] reserved;
    }

    /// <summary>
    /// Field for field identical to the Zaltadex ACWaveform, also 512 bytes.
    /// </summary>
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
        /// sampleRate spans 351 to 358, which puts PDTypeProbability at 359.
        /// </summary>
        public Int64 sampleRate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        /// <summary>
        /// 367 plus 145 reserved gives 512. No GPS field is declared, so reserved starts directly
        /// after PDTypeProbability.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 145)]
        public byte[] reserved;
    }

    /// <summary>
    /// Same layout as the Zaltadex ACPhasePattern: 359 bytes of fields + 153 reserved = 512.
    /// </summary>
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
        /// Without sampleRate, PDTypeProbability follows n directly at 351.
        /// </summary>
        public Int32 n;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 153)]
        public byte[] reserved;
    }

    /// <summary>
    /// Same layout as the Zaltadex ACFlyPattern, 512 bytes.
    /// </summary>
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
        /// intervalUnit takes offset 347, which pushes n to 348 and PDTypeProbability to 352
        /// compared with ACPhasePattern.
        /// </summary>
        public byte intervalUnit;
        public Int32 n;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PDTypeProbability;

        /// <summary>
        /// 360 plus 152 gives 512, one reserved byte fewer than ACPhasePattern to absorb
        /// intervalUnit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 152)]
        public byte[] reserved;
    }

    /// <summary>
    /// 36-byte trailer, CRC at offset 32, matching the Zaltadex DatFileEnd.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DatFileEnd
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] reserved;
        /// <summary>
        /// An Int32 holds every 32-bit pattern, so a checksum with its top bit set reads as
        /// negative; compare it by bits, not by sign.
        /// </summary>
        public Int32 CRC;
    }

    /// <summary>
    /// Values match the Zaltadex DataType one for one. They are still distinct types, so converting
    /// between them needs a cast.
    /// </summary>
    public enum DataType : byte
    {
        /// <summary>
        /// A zero-filled dataType byte casts to Default. There are no alias names such as BYTE or
        /// Float here, so Enum.Parse with those names fails for this type.
        /// </summary>
        Default = 0,
        type_int8 = 1,
        type_uint8 = 2,
        type_int16 = 3,
        type_int32 = 4,
        type_int64 = 5,
        type_float = 6,
        type_double = 7,
    }

    /// <summary>
    /// Same codes as the Zaltadex AmplitudeUnit. Keep the two tables in step if either gains a
    /// value.
    /// </summary>
    public enum AmplitudeUnit : byte
    {
        /// <summary>
        /// No member has the value 0, so a zero amplitudeUnit byte becomes an unnamed value that
        /// Enum.IsDefined rejects.
        /// </summary>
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
        pC = 24
    }

}

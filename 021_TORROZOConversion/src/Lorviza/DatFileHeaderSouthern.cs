/*
 * Describes a packed header record whose fields lie in declaration order with no padding, so it
 * can be marshaled to and from raw bytes. Time is a property, not a field, and is not part of the
 * layout.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion.Lorviza
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DatfileHeaderSouthern
    {
        public float StandardVersion;

        public float FileVersion;

        public Int16 PatternTypeCode;

        public Int64 FileGenerationTime;

        public byte TestFileFlag;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ChannelName;

        public byte PdType;

        public byte AlarmLevel;

        public byte PdTypeProb;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public float[] PdTypeProbValue;

        public int M;
        public int N;
        public int P;
        public int F50;
        public int F100;
        public DataContentType DataType;
        public DataContentUnits AmpUnit;
        public float MinAmp;
        public float MaxAmp;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Isolator;

        public DateTime Time
        {
            get
            {
                // Reads FileGenerationTime as a 14-digit year-month-day-hour-minute-second number.
                // Any other digit count makes ParseExact throw FormatException.
                return DateTime.ParseExact(FileGenerationTime.ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }
        }
    }
}

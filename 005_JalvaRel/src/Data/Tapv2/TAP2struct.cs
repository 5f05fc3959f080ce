/*
 * Describes binary records as sequential, 4-byte-packed structs: time-stamped per-position
 * counters (stNarabot with uint values, stCount with UInt16 values), stPDAParameters and stSignal
 * blocks, and stParameters. stParameters embeds one stPDAParameters, nine stSignal, one stNarabot
 * and one stCount inline alongside status and analog values. Nested structs and struct arrays are
 * laid out in place, so the size of stParameters depends on every nested layout.
 */
using System;
using System.Runtime.InteropServices;


namespace JalvaRel.Data.Tapv2
{   
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stNarabot
    {
        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;
        public byte Sec;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 34)]
        public uint[] Narabot;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserved;
        public UInt16 CRC;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stCount
    {
        /// <summary>
        /// MaxPosition equals the SizeConst of Count, but the attribute uses the literal 34, so
        /// changing the constant alone leaves the layout unchanged.
        /// </summary>
        public const int MaxPosition = 34;
        
        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;
        public byte Sec;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 34)]
        public UInt16[] Count;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserved;
        /// <summary>
        /// Count starts at offset 6 with no padding; CRC sits at 106, and the struct is 108 bytes
        /// with 2-byte alignment.
        /// </summary>
        public UInt16 CRC;
    }

    /// <summary>
    /// State at offset 0 is followed by three pad bytes so SumAPD lands at 4; Reserved ends at 22,
    /// and the size is padded to 24.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stPDAParameters
    {        
        public byte State;
        public UInt32 SumAPD;
        public float MaxAPD;
        public float Sred;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved;        
    }

    /// <summary>
    /// Struct is 28 bytes: two flag bytes, two pad bytes, then ArchLen at 4, Count, dX, dY and 8
    /// reserved bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stSignal
    {
        public byte On;
        public byte Arch;
        public uint ArchLen;
        public uint Count;
        public float dX;
        public float dY;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {

        public const int MAX_DY = 9;
        public const int MAX_KOF = 6;
        public const int MAX_RMS = 11;

        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;
        public byte Sec;

        public stPDAParameters PDAParameters;

        /// <summary>
        /// The element count comes from MAX_DY, so Signal is nine inline 28-byte blocks at offsets
        /// 32 to 283.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = MAX_DY)]
        public stSignal[] Signal;

        public byte TypeZ;
        public byte Position;
        public byte LastPosition;
        public byte PosCount;
        public UInt16 TimeWork;
        /// <summary>
        /// Two pad bytes after TimeWork align KOF to offset 292.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = MAX_KOF)]
        public float[] KOF;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = MAX_RMS)]
        public float[] RMS;
        /// <summary>
        /// Narabot occupies offsets 360 to 539 and Counts 540 to 647; growing either shifts every
        /// later field.
        /// </summary>
        public stNarabot Narabot;
        public stCount Counts;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] TEMP;
        public byte ExtHumidity;
        public byte ExtTemperature;
        public byte FullStatus;

        /// <summary>
        /// A pad byte at 653 precedes AlarmStatus at 654.
        /// </summary>
        public UInt16 AlarmStatus;
        public UInt16 WarningStatus;

        public byte Version;
        public byte Temp;
        public byte InTEMP;
        public byte Errors;
        /// <summary>
        /// Two pad bytes after Errors put _4_20 at 664; Reserved then runs from 684, giving 812
        /// bytes in total.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] _4_20;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] _4_20Type;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Reserved;
    }
}

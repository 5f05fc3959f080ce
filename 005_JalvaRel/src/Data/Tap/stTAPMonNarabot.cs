/*
 * Time-stamped record of 34 uint counters, reserved bytes and a trailing UInt16 CRC; same fields
 * and 180-byte layout as the Tapv2 stNarabot.
 */
using System;


namespace JalvaRel.Data.Tap
{
    public struct stTAPMonNarabot
    {
        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;
        public byte Sec;
        /// <summary>
        /// Two pad bytes after Sec put Narabot at offset 8.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 34)]
        public uint[] Narabot;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserved;
        public UInt16 CRC;
    }   
}

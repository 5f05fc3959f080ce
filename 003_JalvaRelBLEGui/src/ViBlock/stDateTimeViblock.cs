using System;
using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The ViBlock clock.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stDateTimeViblock
    {
        public ushort Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;

        public DateTime Convert() => new DateTime(Year, Month, Day, Hour, Minute, Second);

        public static stDateTimeViblock Parse(DateTime time) => new stDateTimeViblock
        {
            Year = (ushort)time.Year,
            Month = (byte)time.Month,
            Day = (byte)time.Day,
            Hour = (byte)time.Hour,
            Minute = (byte)time.Minute,
            Second = (byte)time.Second
        };
    }
}

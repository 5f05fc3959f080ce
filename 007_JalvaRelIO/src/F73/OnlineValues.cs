/*
 * Holds two tables of register addresses, visible only inside this assembly and typed as ushort so
 * they can be used directly as register addresses. OnlineValues and OnlineValuesCDM list largely
 * the same names with different addresses. In the upper block every CDM address is the plain
 * address plus 6000, for example PulseCount at 3920 and 9920. Status is 41 in both tables.
 */
using System;

namespace JalvaRel.IO.F73
{
    internal static class OnlineValues
    {
        public const ushort ChEnabled = 160;
        public const ushort ChPowerPhase = 162;
        public const ushort ChSensitivity = 161;
        public const ushort Devider = 3962;
        public const ushort FilteredPulseCount = 3938;
        public const ushort Freq = 3961;
        public const ushort Humidity = 3957;
        public const ushort IsReaded = 3944;
        public const ushort NumOfPart = 3963;
        public const ushort PDI = 3926;
        public const ushort PhShift = 133;
        public const ushort PulseCount = 3920;
        public const ushort RatedVoltage13 = 123;
        public const ushort RatedVoltage46 = 125;
        public const ushort ScaleBase13 = 3948;
        public const ushort ScaleBase46 = 3949;
        public const ushort ScaleBaseShift = 3914;
        public const ushort ScaleFactor13 = 3946;
        public const ushort ScaleFactor46 = 3947;
        public const ushort Status = 41;
        public const ushort Temperature = 3956;
        public const ushort Type = 3945;
    }

    /// <summary>
    /// Channel settings sit at 170 and 171, ten above the plain table. This table has no
    /// ChPowerPhase entry.
    /// </summary>
    internal static class OnlineValuesCDM
    {
        public const ushort ChEnabled = 170;
        public const ushort ChSensitivity = 171;
        public const ushort Devider = 9962;
        public const ushort FilteredPulseCount = 9938;
        public const ushort Freq = 9961;
        public const ushort Humidity = 9957;
        public const ushort IsReaded = 9944;
        public const ushort NumOfPart = 9963;
        public const ushort PDI = 9926;
        public const ushort PhShift = 151;
        public const ushort PulseCount = 9920;
        public const ushort RatedVoltage13 = 112;
        /// <summary>
        /// RatedVoltage13 and RatedVoltage46 share address 112 here, so both names read the same
        /// register.
        /// </summary>
        public const ushort RatedVoltage46 = 112;
        public const ushort ScaleBase13 = 9948;
        public const ushort ScaleBase46 = 9949;
        public const ushort ScaleBaseShift = 9914;
        public const ushort ScaleFactor13 = 9946;
        public const ushort ScaleFactor46 = 9947;
        public const ushort Status = 41;
        public const ushort Temperature = 9956;
        public const ushort Type = 9945;
    }
}

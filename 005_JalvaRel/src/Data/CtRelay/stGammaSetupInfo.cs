/*
 * Embeds MaxTransformerSide = 1 copy of the 212-byte stGammaSideSetupInfo. Ten leading bytes plus
 * two pad bytes put that array at offset 12, and the whole record totals 260 bytes.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    // ReSharper disable once InconsistentNaming
    public struct stGammaSetupInfo
    {
        public byte ReadOnSide;
        public byte MaxParameterChange;
        public byte AlarmHysteresis;
        public byte AllowedPhaseDispersion;
        public byte DaysToCalculateTrend;
        public byte DaysToCalculateTCoefficient;
        public byte AveragingForGamma;
        public byte ReReadOnAlarm;
        public byte MinDiagGamma;
        public byte NEGtg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxTransformerSide)]
        public stGammaSideSetupInfo[] GammaSideSetup;
        public byte DaysToCalculateBASELINE;
        public byte LoadChannel;
        /// <summary>
        /// stAutoBalans is four single bytes with no alignment need, so it follows LoadChannel
        /// directly at offset 226.
        /// </summary>
        public stAutoBalans AutoBalans;
        public byte AutoBalansActive;
        public byte NoLoadTestActive;
        public byte WorkingDays;       
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)] public byte[] reserved;
    }
}

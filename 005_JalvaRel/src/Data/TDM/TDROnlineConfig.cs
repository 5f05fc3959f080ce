namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// Reflectogram capture settings written to the device's holding registers in field order: the
    /// 1-based channel (0 turns capture off), then per window the amplitude range in mV, the phase
    /// range in tenths of a degree and the enable flag, then the forced sample count.
    /// </summary>
    public class TDROnlineConfig
    {
        public ushort Channel;
        public ushort AmpFromW1;
        public ushort AmpToW1;
        public ushort PhaseFromW1;
        public ushort PhaseToW1;
        public ushort EnabledW1;
        public ushort AmpFromW2;
        public ushort AmpToW2;
        public ushort PhaseFromW2;
        public ushort PhaseToW2;
        public ushort EnabledW2;
        public ushort RealSize;

        public static TDROnlineConfig Create()
        {
            return new TDROnlineConfig();
        }

        /// <summary>
        /// Puts each amplitude range in order (from not above to) and the phases within 0..3600 (a phase
        /// window may wrap past 360, so its ends are not reordered).
        /// </summary>
        public void Verify()
        {
            Order(ref AmpFromW1, ref AmpToW1);
            Order(ref AmpFromW2, ref AmpToW2);
            PhaseFromW1 = System.Math.Min(PhaseFromW1, (ushort)3600);
            PhaseToW1 = System.Math.Min(PhaseToW1, (ushort)3600);
            PhaseFromW2 = System.Math.Min(PhaseFromW2, (ushort)3600);
            PhaseToW2 = System.Math.Min(PhaseToW2, (ushort)3600);
        }

        public ushort[] ToUshortArray()
        {
            return new[]
            {
                Channel, AmpFromW1, AmpToW1, PhaseFromW1, PhaseToW1, EnabledW1,
                AmpFromW2, AmpToW2, PhaseFromW2, PhaseToW2, EnabledW2, RealSize
            };
        }

        private static void Order(ref ushort from, ref ushort to)
        {
            if (from > to)
            {
                var t = from;
                from = to;
                to = t;
            }
        }
    }
}

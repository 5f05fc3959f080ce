namespace JalvaRel.Data
{
    /// <summary>
    /// Per-channel PD settings and results a measurement was taken with, as a signal handler reads
    /// them from the header and setup blocks. All arrays have one slot per channel.
    /// </summary>
    public class PdSetupInfo
    {
        public PdSetupInfo(bool[] isEnabled, double[] pdiTrend, double msTrend, ushort[] pdSource, double[] q02, double[] energy)
        {
            IsEnabled = isEnabled;
            PdiTrend = pdiTrend;
            MsTrend = msTrend;
            PDSource = pdSource;
            Q02 = q02;
            Energy = energy;
            SourceAmp = new double[isEnabled.Length];
        }

        /// <summary>
        /// The same with Q02 given as float values.
        /// </summary>
        public PdSetupInfo(bool[] isEnabled, double[] pdiTrend, double msTrend, ushort[] pdSource, float[] q02, double[] energy)
            : this(isEnabled, pdiTrend, msTrend, pdSource, System.Array.ConvertAll(q02, v => (double)v), energy)
        {
        }

        public bool[] IsEnabled { get; }

        public double[] PdiTrend { get; }

        public double MsTrend { get; }

        public ushort[] PDSource { get; }

        public double[] Q02 { get; }

        public double[] SourceAmp { get; }

        public double[] Energy { get; }

        public double[] PDIJump { get; set; }

        public double[] Q02Jump { get; set; }

        /// <summary>
        /// Settings of a device with no channels.
        /// </summary>
        public static PdSetupInfo GetVoid()
        {
            return new PdSetupInfo(new bool[0], new double[0], 0, new ushort[0], new double[0], new double[0]);
        }
    }
}
